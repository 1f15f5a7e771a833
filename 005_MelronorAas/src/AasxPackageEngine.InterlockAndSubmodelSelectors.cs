/*
 * Function objects that the package engine passes around as F# functions. The curried string
 * wrappers each take one string per Invoke, apply the function they hold to it, and wrap the
 * result in the next wrapper until a plain string-to-string function is left. The selectors pick
 * non-empty Submodel key values from (type, value) pairs or read text and idShort fields from JSON
 * objects. The interlock classes share one List<string> of body lines: the emitter and collector
 * append to it, and the tuple factory copies it. The appends must therefore run before the factory
 * is invoked, because the copy is taken at that moment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Aas;

public static partial class AasxPackageEngine
{

internal sealed partial class CurriedStage2Of4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
{
    /// <summary>
    /// Applies the held function to the first string and wraps the remaining three-argument
    /// function in StringCurryLevel6, so each argument is still taken one step at a time.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc = InnerFunc.Invoke(arg);
        return new StringCurryLevel6(innerFunc);
    }
}

/// <summary>
/// Head of a five-string curried chain: one argument here, one in CurriedStage2Of4, and the rest
/// through StringCurryLevel6.
/// </summary>
[Serializable]
internal sealed class CurriedStage1Of5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> InnerFunc;

    [DebuggerNonUserCode]
    internal CurriedStage1Of5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    /// <summary>
    /// Nothing is evaluated beyond the first application here. The wrapped inner result is
    /// returned, so the final string is only produced once all five arguments have been supplied.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunc = this.InnerFunc;
        return new CurriedStage2Of4(innerFunc.Invoke(arg));
    }
}

/// <summary>
/// Last link of the CurriedStage1Of4 → CurriedStage2Of3 → CurriedStage3Of3 chain, forwarding the
/// final string argument to the held function.
/// </summary>
[Serializable]
internal sealed class DelegatingStringFunc : FSharpFunc<string, string>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [DebuggerNonUserCode]
    internal DelegatingStringFunc(FSharpFunc<string, string> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override string Invoke(string arg)
    {
        return InnerFunc.Invoke(arg);
    }
}

/// <summary>
/// Third link of the four-string chain; it takes the third string and hands the one-argument
/// remainder to DelegatingStringFunc.
/// </summary>
[Serializable]
internal sealed class CurriedStage3Of3 : FSharpFunc<string, FSharpFunc<string, string>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [DebuggerNonUserCode]
    internal CurriedStage3Of3(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
        FSharpFunc<string, FSharpFunc<string, string>> innerFunc = this.InnerFunc;
        return new DelegatingStringFunc(innerFunc.Invoke(arg));
    }
}

/// <summary>
/// Second link of the four-string chain, created by CurriedStage1Of4 after the first argument has
/// been applied.
/// </summary>
[Serializable]
internal sealed class CurriedStage2Of3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

    [DebuggerNonUserCode]
    internal CurriedStage2Of3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc = this.InnerFunc;
        return new CurriedStage3Of3(innerFunc.Invoke(arg));
    }
}

/// <summary>
/// Entry point of a four-string curried chain that ends in DelegatingStringFunc. For held function
/// f and arguments a, b, c, d, the chain returns f a b c d.
/// </summary>
[Serializable]
internal sealed class CurriedStage1Of4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

    [DebuggerNonUserCode]
    internal CurriedStage1Of4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc = this.InnerFunc;
        return new CurriedStage2Of3(innerFunc.Invoke(arg));
    }
}

/// <summary>
/// Stateless, so the single Instance can be reused in every call.
/// </summary>
[Serializable]
internal sealed class TextNodeReader : FSharpFunc<JsonNode, FSharpOption<string>>
{
    internal static readonly TextNodeReader Instance = new TextNodeReader();

    [DebuggerNonUserCode]
    internal TextNodeReader()
    {
    }

    /// <summary>
    /// Returns the object's "text" scalar only when it has visible content. A null node, any
    /// non-object node, or a text that is null, empty or whitespace gives None.
    /// </summary>
    public override FSharpOption<string> Invoke(JsonNode n)
    {
        if ((object)n != null && (object)n is JsonObject)
        {
            string text = GetJsonScalarAsString(n.AsObject(), "text");
            if (string.IsNullOrWhiteSpace(text))
            {
                // F# represents None as null, so callers see a missing value rather than an empty
                // string.
                return null;
            }
            return FSharpOption<string>.Some(text);
        }
        return null;
    }
}

/// <summary>
/// Tests a JSON node against the idShort captured when the matcher is built, returning the node as
/// a JsonObject on a match.
/// </summary>
[Serializable]
internal sealed class IdShortMatcher : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
{
    public string idShort;

    [DebuggerNonUserCode]
    internal IdShortMatcher(string idShort)
    {
        this.idShort = idShort;
    }

    public override FSharpOption<JsonObject> Invoke(JsonNode n)
    {
        if ((object)n != null && (object)n is JsonObject)
        {
            JsonObject jsonObject = n.AsObject();
            // The comparison is ordinal, so "Motor" and "motor" do not match. Nodes that are not
            // objects, and objects whose idShort differs, give None.
            if (string.Equals(GetJsonScalarAsString(jsonObject, "idShort"), idShort, StringComparison.Ordinal))
            {
                return FSharpOption<JsonObject>.Some(jsonObject);
            }
            return null;
        }
        return null;
    }
}

/// <summary>
/// Maps a (key type, key value) pair to its value when the type is exactly "Submodel". It can serve
/// as a choose function to pull submodel ids out of reference keys.
/// </summary>
[Serializable]
internal sealed class SubmodelRefSelector : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
{
    internal static readonly SubmodelRefSelector Instance = new SubmodelRefSelector();

    [DebuggerNonUserCode]
    internal SubmodelRefSelector()
    {
    }

    public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg)
    {
        string keyType = tupledArg.Item1;
        string keyValue = tupledArg.Item2;
        // string.Equals here is ordinal and case-sensitive, so a type of "submodel" is not
        // matched. Of matching pairs, only those whose value is the empty string are dropped; for
        // example ("Submodel", "urn:x") gives Some("urn:x").
        if (string.Equals(keyType, "Submodel") && !string.Equals(keyValue, ""))
        {
            return FSharpOption<string>.Some(keyValue);
        }
        return null;
    }
}

/// <summary>
/// Same test as SubmodelRefSelector: an exact "Submodel" type and a value other than "". Each has
/// its own shared Instance.
/// </summary>
[Serializable]
internal sealed class SubmodelKeySelector : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
{
    internal static readonly SubmodelKeySelector Instance = new SubmodelKeySelector();

    [DebuggerNonUserCode]
    internal SubmodelKeySelector()
    {
    }

    public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg)
    {
        string keyType = tupledArg.Item1;
        string keyValue = tupledArg.Item2;
        if (string.Equals(keyType, "Submodel") && !string.Equals(keyValue, ""))
        {
            return FSharpOption<string>.Some(keyValue);
        }
        return null;
    }
}

/// <summary>
/// Passes an int straight through to the held int-to-string function.
/// </summary>
[Serializable]
internal sealed class IntToStringForwarder : FSharpFunc<int, string>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;

    [DebuggerNonUserCode]
    internal IntToStringForwarder(FSharpFunc<int, string> inner)
    {
        this.Inner = inner;
    }

    public override string Invoke(int arg)
    {
        return Inner.Invoke(arg);
    }
}

/// <summary>
/// A third selector with the same rule: the value is kept only for an exact "Submodel" type and a
/// non-empty value.
/// </summary>
[Serializable]
internal sealed class SubmodelPairSelector : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
{
    internal static readonly SubmodelPairSelector Instance = new SubmodelPairSelector();

    [DebuggerNonUserCode]
    internal SubmodelPairSelector()
    {
    }

    public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg)
    {
        string keyType = tupledArg.Item1;
        string keyValue = tupledArg.Item2;
        if (string.Equals(keyType, "Submodel") && !string.Equals(keyValue, ""))
        {
            return FSharpOption<string>.Some(keyValue);
        }
        return null;
    }
}

/// <summary>
/// Final link of the five-string PartialStringFunc1 → 2 → 3 → 4 chain, applying the last argument.
/// </summary>
[Serializable]
internal sealed class DelegatingStringFunc2 : FSharpFunc<string, string>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [DebuggerNonUserCode]
    internal DelegatingStringFunc2(FSharpFunc<string, string> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override string Invoke(string arg)
    {
        return InnerFunc.Invoke(arg);
    }
}

/// <summary>
/// Fourth link: it applies the fourth string and wraps the one-argument remainder in
/// DelegatingStringFunc2.
/// </summary>
[Serializable]
internal sealed class PartialStringFunc4 : FSharpFunc<string, FSharpFunc<string, string>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [DebuggerNonUserCode]
    internal PartialStringFunc4(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
        FSharpFunc<string, FSharpFunc<string, string>> innerFunc = this.InnerFunc;
        return new DelegatingStringFunc2(innerFunc.Invoke(arg));
    }
}

/// <summary>
/// Third link of the PartialStringFunc chain.
/// </summary>
[Serializable]
internal sealed class PartialStringFunc3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

    [DebuggerNonUserCode]
    internal PartialStringFunc3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc = this.InnerFunc;
        return new PartialStringFunc4(innerFunc.Invoke(arg));
    }
}

/// <summary>
/// Second link of the PartialStringFunc chain, built by PartialStringFunc1 after the first string.
/// </summary>
[Serializable]
internal sealed class PartialStringFunc2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

    [DebuggerNonUserCode]
    internal PartialStringFunc2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc = this.InnerFunc;
        return new PartialStringFunc3(innerFunc.Invoke(arg));
    }
}

/// <summary>
/// Head of a five-string curried chain. Each Invoke applies one argument and wraps the rest, so
/// PartialStringFunc1(f) applied to a..e yields f a b c d e.
/// </summary>
[Serializable]
internal sealed class PartialStringFunc1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> InnerFunc;

    [DebuggerNonUserCode]
    internal PartialStringFunc1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunc = this.InnerFunc;
        return new PartialStringFunc2(innerFunc.Invoke(arg));
    }
}

/// <summary>
/// Final link of the three-string PartialStringFunc1Of3 → PartialStringFunc2Of3 chain.
/// </summary>
[Serializable]
internal sealed class DelegatingStringFunc3 : FSharpFunc<string, string>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [DebuggerNonUserCode]
    internal DelegatingStringFunc3(FSharpFunc<string, string> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override string Invoke(string arg)
    {
        return InnerFunc.Invoke(arg);
    }
}

/// <summary>
/// Second link of the three-string chain; it wraps the last step in DelegatingStringFunc3.
/// </summary>
[Serializable]
internal sealed class PartialStringFunc2Of3 : FSharpFunc<string, FSharpFunc<string, string>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [DebuggerNonUserCode]
    internal PartialStringFunc2Of3(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
        FSharpFunc<string, FSharpFunc<string, string>> innerFunc = this.InnerFunc;
        return new DelegatingStringFunc3(innerFunc.Invoke(arg));
    }
}

/// <summary>
/// Head of a three-string curried chain over a held function.
/// </summary>
[Serializable]
internal sealed class PartialStringFunc1Of3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

    [DebuggerNonUserCode]
    internal PartialStringFunc1Of3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc = this.InnerFunc;
        return new PartialStringFunc2Of3(innerFunc.Invoke(arg));
    }
}

/// <summary>
/// Predicate that is false only for the empty string, usable as a filter over string lists.
/// </summary>
[Serializable]
internal sealed class NonEmptyStringTest : FSharpFunc<string, bool>
{
    internal static readonly NonEmptyStringTest Instance = new NonEmptyStringTest();

    [DebuggerNonUserCode]
    internal NonEmptyStringTest()
    {
    }

    public override bool Invoke(string s)
    {
        return !string.Equals(s, "");
    }
}

/// <summary>
/// Final link of the two-string chain started by PartialStringFunc1Of2.
/// </summary>
[Serializable]
internal sealed class DelegatingStringFunc4 : FSharpFunc<string, string>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [DebuggerNonUserCode]
    internal DelegatingStringFunc4(FSharpFunc<string, string> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override string Invoke(string arg)
    {
        return InnerFunc.Invoke(arg);
    }
}

/// <summary>
/// Wraps a two-string function, such as a two-placeholder format, so the arguments can be supplied
/// one at a time.
/// </summary>
[Serializable]
internal sealed class PartialStringFunc1Of2 : FSharpFunc<string, FSharpFunc<string, string>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [DebuggerNonUserCode]
    internal PartialStringFunc1Of2(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
    {
        this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<string, string> Invoke(string arg)
    {
        FSharpFunc<string, FSharpFunc<string, string>> innerFunc = this.InnerFunc;
        return new DelegatingStringFunc4(innerFunc.Invoke(arg));
    }
}

/// <summary>
/// Turns one interlock declaration into a line appended to the shared bodyParts list. It yields no
/// tuples, so it adds only its side effect when used inside a collected sequence.
/// </summary>
[Serializable]
internal sealed class InterlockDeclEmitter : FSharpFunc<InterlockDecl, IEnumerable<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>>
{
    /// <summary>
    /// Language version passed to CoreEngine.expressionForExecution to render the interlock
    /// expression.
    /// </summary>
    public string langVer;

    /// <summary>
    /// The same list instance is held by BodyPartCollector and InterlockTupleFactory, so all
    /// appends land in one ordered body.
    /// </summary>
    public List<string> bodyParts;

    [DebuggerNonUserCode]
    internal InterlockDeclEmitter(string langVer, List<string> bodyParts)
    {
        this.langVer = langVer;
        this.bodyParts = bodyParts;
    }

    /// <summary>
    /// The body line has the form interlock EXPR REASON;. Here EXPR is rendered for langVer, and
    /// REASON is either empty or a leading space plus a quoted, escaped reason.
    /// </summary>
    public override IEnumerable<Tuple<string, bool, FSharpList<string>, FSharpList<string>>> Invoke(InterlockDecl ilk)
    {
        FSharpOption<string> reasonOpt = ilk.ReasonOpt;
        string reasonText;
        if (reasonOpt != null)
        {
            string value = reasonOpt.Value;
            // Backslashes are doubled before quotes are escaped. Otherwise the backslash added for
            // each quote would itself be doubled. For example, say "hi" becomes the suffix  "say
            // \"hi\"".
            reasonText = " \"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
        else
        {
            // Without a reason, no suffix is added: an expression a && b gives interlock a && b;.
            reasonText = "";
        }
        string reason = reasonText;
        List<string> bodyParts = this.bodyParts;
        // Builds a two-placeholder printf formatter for the "interlock %s%s;" pattern. The first
        // %s takes the rendered expression and the second takes the reason suffix.
        FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("interlock %s%s;")));
        // The expression is rendered before the append, so lines keep the order in which
        // declarations are visited.
        bodyParts.Add(FSharpFunc<string, string>.InvokeFast((FSharpFunc<string, FSharpFunc<string, string>>)new PartialStringFunc1Of2(format), Melronor.Core.CoreEngine.expressionForExecution(langVer, ilk.Expr), reason));
        return SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
    }
}

/// <summary>
/// Appends one I/O line unchanged to the shared body and yields nothing. It interleaves with
/// InterlockDeclEmitter through the same list.
/// </summary>
[Serializable]
internal sealed class BodyPartCollector : FSharpFunc<string, IEnumerable<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>>
{
    public List<string> bodyParts;

    [DebuggerNonUserCode]
    internal BodyPartCollector(List<string> bodyParts)
    {
        this.bodyParts = bodyParts;
    }

    public override IEnumerable<Tuple<string, bool, FSharpList<string>, FSharpList<string>>> Invoke(string ioLine)
    {
        bodyParts.Add(ioLine);
        return SeqModule.Empty<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>();
    }
}

/// <summary>
/// Closes a collected body by yielding one tuple of target API, reuse flag, raw predicate list and
/// body lines.
/// </summary>
[Serializable]
internal sealed class InterlockTupleFactory : FSharpFunc<Unit, IEnumerable<Tuple<string, bool, FSharpList<string>, FSharpList<string>>>>
{
    public string targetApi;

    /// <summary>
    /// Carried through unchanged into the tuple's second item.
    /// </summary>
    public bool reuseComp;

    /// <summary>
    /// Placed unchanged as the tuple's third item.
    /// </summary>
    public FSharpList<string> predsRaw;

    public List<string> bodyParts;

    [DebuggerNonUserCode]
    internal InterlockTupleFactory(string targetApi, bool reuseComp, FSharpList<string> predsRaw, List<string> bodyParts)
    {
        this.targetApi = targetApi;
        this.reuseComp = reuseComp;
        this.predsRaw = predsRaw;
        this.bodyParts = bodyParts;
    }

    /// <summary>
    /// SeqModule.ToList copies bodyParts when this runs. Lines added to the list afterwards do not
    /// appear in the yielded tuple, and an empty body yields an empty F# list.
    /// </summary>
    public override IEnumerable<Tuple<string, bool, FSharpList<string>, FSharpList<string>>> Invoke(Unit unitVar)
    {
        return SeqModule.Singleton(new Tuple<string, bool, FSharpList<string>, FSharpList<string>>(targetApi, reuseComp, predsRaw, SeqModule.ToList(bodyParts)));
    }
}

}
