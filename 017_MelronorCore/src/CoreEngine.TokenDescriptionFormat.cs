/*
 * Provides the small FSharpFunc objects CoreEngine uses to read fields from token tuples, filter
 * endpoint items and API origins, and build description text with F# printf formatting. A token
 * tuple is (line, lexeme, type, column). TakeToken drops the string key from a keyed token.
 * TokenLine and TokenColumn read the line and the column. DescribeToken renders a token as
 * "lexeme(sym=column)". Each numbered Format class wraps one stage of a curried printf function,
 * so applying an argument returns a new wrapper holding the next stage, and the last stage returns
 * the string. Classes without state share one static Instance; the others keep constructor-set
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
  internal sealed partial class TakeToken : FSharpFunc<Tuple<string, Tuple<int,string,string,int>>, Tuple<int,string,string,int>>
  {
    /// <summary>
    /// Returns the second element of the pair as the same tuple object, dropping the string paired
    /// with it; nothing is rebuilt or checked.
    /// </summary>
    public override Tuple<int, string, string, int> Invoke(Tuple<string, Tuple<int, string, string, int>> tupledArg)
    {
      return tupledArg.Item2;
    }
    /// <summary>
    /// Invoke reads nothing from the object, so this single shared instance serves every caller.
    /// </summary>
    internal static readonly TakeToken Instance = new TakeToken();
  }
  [Serializable]
  internal sealed class TokenLine : FSharpFunc<Tuple<int,string,string,int>, int>
  {
    [DebuggerNonUserCode]
    internal TokenLine()
    {
    }
    public override int Invoke(Tuple<int, string, string, int> tupledArg)
    {
      // All four fields are unpacked but only Item1 is returned; for (3, "x", "IDENT", 7) the
      // result is 3.
      int line = tupledArg.Item1;
      string lexeme = tupledArg.Item2;
      string type = tupledArg.Item3;
      int column = tupledArg.Item4;
      return line;
    }
    /// <summary>
    /// Stateless, so one shared instance is enough.
    /// </summary>
    internal static readonly TokenLine Instance = new TokenLine();
  }
  [Serializable]
  internal sealed class TokenColumn : FSharpFunc<Tuple<int,string,string,int>, int>
  {
    [DebuggerNonUserCode]
    internal TokenColumn()
    {
    }
    public override int Invoke(Tuple<int, string, string, int> tupledArg)
    {
      int line = tupledArg.Item1;
      string lexeme = tupledArg.Item2;
      string type = tupledArg.Item3;
      int column = tupledArg.Item4;
      // Only Item4 is returned; for the tuple (3, "x", "IDENT", 7) the result is 7.
      return column;
    }
    internal static readonly TokenColumn Instance = new TokenColumn();
  }
  [Serializable]
  internal sealed class DescribeFormat3 : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> clo3;
    [DebuggerNonUserCode]
    internal DescribeFormat3(FSharpFunc<int, string> clo3)
    {
      this.clo3 = clo3;
    }
    public override string Invoke(int arg30)
    {
      // Applies the last argument, so this call produces the formatted text rather than another
      // function.
      return clo3.Invoke(arg30);
    }
  }
  [Serializable]
  internal sealed class DescribeFormat2 : FSharpFunc<string, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> clo2;
    [DebuggerNonUserCode]
    internal DescribeFormat2(FSharpFunc<string, FSharpFunc<int, string>> clo2)
    {
      this.clo2 = clo2;
    }
    public override FSharpFunc<int, string> Invoke(string arg20)
    {
      // Applies the second string, the sym, and wraps the remaining integer stage so the chain
      // stays one argument per call.
      FSharpFunc<int, string> clo3 = clo2.Invoke(arg20);
      return (new DescribeFormat3(clo3));
    }
  }
  [Serializable]
  internal sealed class DescribeFormat1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> clo1;
    [DebuggerNonUserCode]
    internal DescribeFormat1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> clo1)
    {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg10)
    {
      // Applies the first string, the lexeme, then hands the rest of the format to the next
      // wrapper.
      FSharpFunc<string, FSharpFunc<int, string>> clo2 = clo1.Invoke(arg10);
      return (new DescribeFormat2(clo2));
    }
  }
  [Serializable]
  internal sealed class DescribeToken : FSharpFunc<Tuple<int,string,string,int>, string>
  {
    /// <summary>
    /// The text written between the parentheses before "="; it is fixed per instance and shared by
    /// every token this object describes.
    /// </summary>
    public string sym;
    [DebuggerNonUserCode]
    internal DescribeToken(string sym)
    {
      this.sym = sym;
    }
    public override string Invoke(Tuple<int, string, string, int> tupledArg)
    {
      int line = tupledArg.Item1;
      string lexeme = tupledArg.Item2;
      string type = tupledArg.Item3;
      int column = tupledArg.Item4;
      // The format "%s(%s=%d)" expects two strings and then an int, so the result is a curried
      // function waiting for those three values in that order.
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> clo1 = PrintfModule.PrintFormatToStringThen<
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>,
			Unit, string, string>)(new PrintfFormat<
			FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("%s(%s=%d)")));
      // InvokeFast feeds lexeme, sym and column through DescribeFormat1, 2 and 3 in turn; lexeme
      // "foo", sym "x", column 12 gives "foo(x=12)". The token's line and type do not appear in
      // the output.
      return FSharpFunc<string, string>.InvokeFast<int, string>((new DescribeFormat1(clo1)), lexeme, sym, column);
    }
  }
  [Serializable]
  internal sealed class ItemFormat3 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo3;
    [DebuggerNonUserCode]
    internal ItemFormat3(FSharpFunc<string, string> clo3)
    {
      this.clo3 = clo3;
    }
    public override string Invoke(string arg30)
    {
      // Applies the third and last string of this three-argument format and returns the finished
      // text.
      return clo3.Invoke(arg30);
    }
  }
  [Serializable]
  internal sealed class ItemFormat2 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo2;
    [DebuggerNonUserCode]
    internal ItemFormat2(FSharpFunc<string, FSharpFunc<string, string>> clo2)
    {
      this.clo2 = clo2;
    }
    public override FSharpFunc<string, string> Invoke(string arg20)
    {
      // Applies the second string and wraps the one-argument remainder in ItemFormat3.
      FSharpFunc<string, string> clo3 = clo2.Invoke(arg20);
      return (new ItemFormat3(clo3));
    }
  }
  [Serializable]
  internal sealed class ItemFormat1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
    [DebuggerNonUserCode]
    internal ItemFormat1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
    {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
    {
      // Applies the first string; the two remaining strings are supplied later through ItemFormat2
      // and ItemFormat3.
      FSharpFunc<string, FSharpFunc<string, string>> clo2 = clo1.Invoke(arg10);
      return (new ItemFormat2(clo2));
    }
  }
  [Serializable]
  internal sealed class EndpointFormat2 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCode]
    internal EndpointFormat2(FSharpFunc<string, string> clo2)
    {
      this.clo2 = clo2;
    }
    public override string Invoke(string arg20)
    {
      // Applies the second string of this two-argument format and returns the result.
      return clo2.Invoke(arg20);
    }
  }
  [Serializable]
  internal sealed class EndpointFormat1 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCode]
    internal EndpointFormat1(FSharpFunc<string, FSharpFunc<string, string>> clo1)
    {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      // Applies the first string and leaves a one-argument function wrapped in EndpointFormat2.
      FSharpFunc<string, string> clo2 = clo1.Invoke(arg10);
      return (new EndpointFormat2(clo2));
    }
  }
  [Serializable]
  internal sealed class EndpointItemName : FSharpFunc<EndpointItem, string>
  {
    [DebuggerNonUserCode]
    internal EndpointItemName()
    {
    }
    public override string Invoke(EndpointItem it)
    {
      // Maps an endpoint item to its Ref text, for use where a sequence of items must become a
      // sequence of names.
      return it.Ref;
    }
    /// <summary>
    /// Stateless, so a single instance is shared.
    /// </summary>
    internal static readonly EndpointItemName Instance = new EndpointItemName();
  }
  [Serializable]
  internal sealed class MapFormat2 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCode]
    internal MapFormat2(FSharpFunc<string, string> clo2)
    {
      this.clo2 = clo2;
    }
    public override string Invoke(string arg20)
    {
      // Applies the second string of this two-argument format and returns the text.
      return clo2.Invoke(arg20);
    }
  }
  [Serializable]
  internal sealed class MapFormat1 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCode]
    internal MapFormat1(FSharpFunc<string, FSharpFunc<string, string>> clo1)
    {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      // Applies the first string; MapFormat2 carries the remaining argument.
      FSharpFunc<string, string> clo2 = clo1.Invoke(arg10);
      return (new MapFormat2(clo2));
    }
  }
  [Serializable]
  internal sealed class IsNotBlank : FSharpFunc<string, bool>
  {
    [DebuggerNonUserCode]
    internal IsNotBlank()
    {
    }
    public override bool Invoke(string n)
    {
      // Null, empty and whitespace-only strings are all rejected: "  " gives false, "a" gives
      // true.
      return !string.IsNullOrWhiteSpace(n);
    }
    internal static readonly IsNotBlank Instance = new IsNotBlank();
  }
  [Serializable]
  internal sealed class SourceTargetFormat2 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCode]
    internal SourceTargetFormat2(FSharpFunc<string, string> clo2)
    {
      this.clo2 = clo2;
    }
    public override string Invoke(string arg20)
    {
      // Applies the second string of this two-argument format and returns the text.
      return clo2.Invoke(arg20);
    }
  }
  [Serializable]
  internal sealed class SourceTargetFormat1 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCode]
    internal SourceTargetFormat1(FSharpFunc<string, FSharpFunc<string, string>> clo1)
    {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      // Applies the first string and wraps the rest in SourceTargetFormat2.
      FSharpFunc<string, string> clo2 = clo1.Invoke(arg10);
      return (new SourceTargetFormat2(clo2));
    }
  }
  [Serializable]
  internal sealed class ReferenceItemName : FSharpFunc<EndpointItem, string>
  {
    [DebuggerNonUserCode]
    internal ReferenceItemName()
    {
    }
    public override string Invoke(EndpointItem it)
    {
      // Same projection as EndpointItemName: the item's Ref text.
      return it.Ref;
    }
    internal static readonly ReferenceItemName Instance = new ReferenceItemName();
  }
  [Serializable]
  internal sealed class IsNotExitRole : FSharpFunc<EndpointItem, bool>
  {
    [DebuggerNonUserCode]
    internal IsNotExitRole()
    {
    }
    public override bool Invoke(EndpointItem it)
    {
      // The role is compared with F# generic equality, so only items whose role equals ExitRole
      // are rejected and every other role passes.
      EndpointRole a = it.Role;
      EndpointRole b = EndpointRole.ExitRole;
      return !a.Equals(b, LanguagePrimitives.GenericEqualityComparer);
    }
    internal static readonly IsNotExitRole Instance = new IsNotExitRole();
  }
  [Serializable]
  internal sealed class ParseOrigin : FSharpFunc<string, FSharpOption<string>>
  {
    [DebuggerNonUserCode]
    internal ParseOrigin()
    {
    }
    public override FSharpOption<string> Invoke(string origin)
    {
      // Re-tokenizes the origin text with a new diagnostic list that is not kept, so tokenizer
      // diagnostics never reach the caller.
      Tok[] array = tokenizeInternal(origin, false, new List<Diagnostic>());
      // Only exactly one token is accepted; a null array or any other token count, zero included,
      // falls through to None.
      if (array != null && array.Length == 1)
      {
        Tok tok = array[0];
        // An identifier token's value is returned unchanged.
        if (string.Equals(tok.Kind, "IDENT"))
        {
          return FSharpOption<string>.Some(tok.Val);
        }
        // String literals are accepted only when their value holds no backslash. Substring(1,
        // Length - 2) then drops the first and last characters, so a seven-character value yields
        // the five between them.
        if (string.Equals(tok.Kind, "STR") && !tok.Val.Contains("\\"))
        {
          return FSharpOption<string>.Some(tok.Val.Substring(1, tok.Val.Length - 2));
        }
      }
      // A null FSharpOption is F#'s None, meaning the origin text was not a single usable name.
      return null;
    }
    internal static readonly ParseOrigin Instance = new ParseOrigin();
  }
  [Serializable]
  internal sealed class ApiNameEquals : FSharpFunc<ApiDecl, bool>
  {
    /// <summary>
    /// The name being searched for; it is compared ordinally and case-sensitively against each
    /// declaration.
    /// </summary>
    public string name;
    [DebuggerNonUserCode]
    internal ApiNameEquals(string name)
    {
      this.name = name;
    }
    public override bool Invoke(ApiDecl a)
    {
      // Exact ordinal comparison: "Foo" and "foo" do not match.
      return string.Equals(a.Name, name);
    }
  }
  [Serializable]
  internal sealed class ApiFormat2 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCode]
    internal ApiFormat2(FSharpFunc<string, string> clo2)
    {
      this.clo2 = clo2;
    }
    public override string Invoke(string arg20)
    {
      // Applies the second string of this two-argument format and returns the text.
      return clo2.Invoke(arg20);
    }
  }
  [Serializable]
  internal sealed class ApiFormat1 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCode]
    internal ApiFormat1(FSharpFunc<string, FSharpFunc<string, string>> clo1)
    {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      // Applies the first string; ApiFormat2 takes the remaining one.
      FSharpFunc<string, string> clo2 = clo1.Invoke(arg10);
      return (new ApiFormat2(clo2));
    }
  }
  [Serializable]
  internal sealed class MatchesDeclarationOrigin : FSharpFunc<ApiDeclarationOrigin, bool>
  {
    /// <summary>
    /// The system whose Name must equal the origin owner's first part.
    /// </summary>
    public SystemDecl system;
    /// <summary>
    /// The API whose Name must equal the origin declaration's Name.
    /// </summary>
    public ApiDecl api;
    [DebuggerNonUserCode]
    internal MatchesDeclarationOrigin(SystemDecl system, ApiDecl api)
    {
      this.system = system;
      this.api = api;
    }
    public override bool Invoke(ApiDeclarationOrigin o)
    {
      // An origin's owner is a pair of a system name and an optional second part. Only the form
      // with no second part can match a system-level declaration.
      Tuple<string, FSharpOption<string>> source = o.Owner;
      string systemFile = system.Name;
      // null stands for F#'s None and is the only value the owner's second part may hold.
      FSharpOption<string> none = null;
      string originFile = source.Item1;
      FSharpOption<string> originHash = source.Item2;
      bool flag;
      // string.Equals is ordinal and case-sensitive, so names must match exactly.
      if (string.Equals(originFile, systemFile))
      {
        // F# generic equality treats None as equal only to None, so Some of any string, even an
        // empty one, fails the owner check.
        flag = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericEqualityComparer, originHash, none);
      }
      else
      {
        flag = false;
      }
      if (flag)
      {
        // The name is compared only after the owner check passes, so origins from other systems
        // never match on name alone.
        return string.Equals(o.Declaration.Name, api.Name);
      }
      return false;
    }
  }
  [Serializable]
  internal sealed class MatchesReferenceOrigin : FSharpFunc<ApiReferenceOrigin, bool>
  {
    /// <summary>
    /// Role and reference that an origin must both match; set once by the constructor.
    /// </summary>
    public ApiReferenceRole role;
    public string reference;
    [DebuggerNonUserCode]
    internal MatchesReferenceOrigin(ApiReferenceRole role, string reference)
    {
      this.role = role;
      this.reference = reference;
    }
    public override bool Invoke(ApiReferenceOrigin r)
    {
      // Role uses F# generic equality and the reference uses ordinal string equality; a mismatch
      // in either gives false before the token count is checked.
      if (r.Role.Equals(role, LanguagePrimitives.GenericEqualityComparer) && string.Equals(r.Reference, reference))
      {
        // A matching role and reference with no recorded tokens still counts as no match.
        return r.Tokens.Length > 0;
      }
      return false;
    }
  }
  [Serializable]
  internal sealed class ReferenceFormat2 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCode]
    internal ReferenceFormat2(FSharpFunc<string, string> clo2)
    {
      this.clo2 = clo2;
    }
    public override string Invoke(string arg20)
    {
      // Applies the second string of this two-argument format and returns the text.
      return clo2.Invoke(arg20);
    }
  }
  [Serializable]
  internal sealed class ReferenceFormat1 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCode]
    internal ReferenceFormat1(FSharpFunc<string, FSharpFunc<string, string>> clo1)
    {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      // Applies the first string and wraps the remaining argument in ReferenceFormat2.
      FSharpFunc<string, string> clo2 = clo1.Invoke(arg10);
      return (new ReferenceFormat2(clo2));
    }
  }
  [Serializable]
  internal sealed class ChainFormat5 : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo5;
    [DebuggerNonUserCode]
    internal ChainFormat5(FSharpFunc<string, string> clo5)
    {
      this.clo5 = clo5;
    }
    public override string Invoke(string arg50)
    {
      // Applies the last string of the chain and returns the finished text.
      return clo5.Invoke(arg50);
    }
  }
  [Serializable]
  internal sealed class ChainFormat4 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo4;
    [DebuggerNonUserCode]
    internal ChainFormat4(FSharpFunc<string, FSharpFunc<string, string>> clo4)
    {
      this.clo4 = clo4;
    }
    public override FSharpFunc<string, string> Invoke(string arg40)
    {
      // Applies one more string and wraps the one-argument remainder in ChainFormat5.
      FSharpFunc<string, string> clo5 = clo4.Invoke(arg40);
      return (new ChainFormat5(clo5));
    }
  }
  [Serializable]
  internal sealed class ChainFormat3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo3;
    [DebuggerNonUserCode]
    internal ChainFormat3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo3)
    {
      this.clo3 = clo3;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg30)
    {
      // Applies the next string; two arguments remain, handled by ChainFormat4 and ChainFormat5.
      FSharpFunc<string, FSharpFunc<string, string>> clo4 = clo3.Invoke(arg30);
      return (new ChainFormat4(clo4));
    }
  }
  [Serializable]
  internal sealed class ChainFormat2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo2;
    [DebuggerNonUserCode]
    internal ChainFormat2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo2)
    {
      this.clo2 = clo2;
    }
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg20)
    {
      // Applies the next string in order. The chain continues through ChainFormat3, 4 and 5, one
      // argument per call, until the text is produced.
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo3 = clo2.Invoke(arg20);
      return (new ChainFormat3(clo3));
    }
  }
}
