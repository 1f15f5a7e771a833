/*
 * Parses one variable declaration from a token array into a VariableDecl and provides two helpers
 * that record an error diagnostic and, unless recovery is on, throw. dhu reads tokens through the
 * shared cursor `pos`, an FSharpRef whose contents every reader it calls advances, so the steps
 * must run in order: type, name, optional `at` address, then either an `=` initializer or a
 * terminating `;`. Along the way it appends to `syntaxDiags`, `ioAddressOrigins` and
 * `variableInitializerSpans`, keyed by `systemIndex` and `variableIndex`. dhv and dhw differ only
 * in the exception they throw when `recoverOnError` is false.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
    /// <summary>
    /// Accepts two forms: type-first (`int32 count ...`) and name-first with an optional `: type`
    /// that defaults to bool. Both forms then share the same address, initializer and `;` handling,
    /// and the result is returned with `pos` left after the declaration.
    /// </summary>
    internal static VariableDecl dhu(bool recoverOnError, System.Collections.Generic.List<Diagnostic> syntaxDiags, CoreEngine.Tok[] toks, string[] sourceLines, System.Collections.Generic.List<CoreEngine.IoAddressOrigin> ioAddressOrigins, System.Collections.Generic.List<System.Tuple<System.Tuple<int, int>, System.Tuple<int, int, int, int>>> variableInitializerSpans, FSharpRef<string> sourceLanguageVersion, FSharpRef<bool> knownNameSources, FSharpRef<int> pos, string sysPath, int systemIndex, int variableIndex)
    {
      FSharpOption<CoreEngine.Tok> peeked = CoreEngine.tryPeekToken(toks, pos, null);
      // True when the declaration opens with one of the four scalar type keywords followed by a
      // name. For example, tokens `bool`, `flag` set it, while `bool`, `:` leave it false, so
      // `bool` is then read as a variable name with a type annotation.
      bool startsWithType = false;
      if (peeked != null)
      {
        CoreEngine.Tok typeTok = peeked.Value;
        if (string.Equals(typeTok.dup, "bool") || string.Equals(typeTok.dup, "int32") || string.Equals(typeTok.dup, "float32") || string.Equals(typeTok.dup, "string"))
        {
          // With no token after the keyword, the keyword is still taken as a type, and parseName
          // later reports the missing name.
          if (pos.contents + 1 < toks.Length)
            startsWithType = !string.Equals(toks[pos.contents + 1].dup, ":");
          else
            startsWithType = true;
        }
      }
      peeked = CoreEngine.tryPeekToken(toks, pos, null);
      FSharpOption<string> typeSuggestion = (FSharpOption<string>) null;
      if (peeked != null)
      {
        CoreEngine.Tok identTok = peeked.Value;
        // Only a plain identifier that is not already a type keyword and is followed by a
        // name-like token is checked. A non-null suggestion from tryCanonicalScalarType treats the
        // identifier as a misspelled scalar type.
        if (!startsWithType && string.Equals(identTok.duo, "IDENT") && pos.contents + 1 < toks.Length && CoreEngine.isKnownNameToken(toks[pos.contents + 1]))
          typeSuggestion = CoreEngine.tryCanonicalScalarType(identTok.dup);
      }
      string name;
      string typeName;
      FSharpOption<string> address;
      FSharpOption<string> initializer;
      CoreEngine.Tok addressTok;
      if (startsWithType || typeSuggestion != null)
      {
        if (typeSuggestion == null)
        {
          // The keyword token's dup text becomes the type name as written.
          typeName = CoreEngine.readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null).dup;
        }
        else
        {
          string suggestedType = typeSuggestion.Value;
          CoreEngine.Tok misspelledTok = CoreEngine.readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
          Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>) new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s.%s"));
          // readToken has already moved past the misspelled token, so `toks[pos.contents]` is the
          // following name token and the diagnostic is scoped to "sysPath.name".
          Diagnostic diag = CoreEngine.scalarTypeDiagnostic(sourceLines, format.Invoke(sysPath).Invoke(toks[pos.contents].dup), misspelledTok, suggestedType);
          syntaxDiags.Add(diag);
          // In recovery mode the diagnostic stays in the list and parsing continues as if the
          // suggested type had been written.
          if (!recoverOnError)
            throw new Ds2SyntaxException("DS2-E001", diag.Message);
          typeName = suggestedType;
        }
        name = CoreEngine.parseName(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, knownNameSources, pos, null);
        address = (FSharpOption<string>) null;
        if (CoreEngine.tryExpectQuiet(toks, pos, "at"))
        {
          addressTok = CoreEngine.readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
          // Surrounding double quotes are stripped, so a token `"Q1"` is stored as `Q1`. The
          // origin keeps the raw token for source positions.
          address = FSharpOption<string>.Some(addressTok.dup.Trim('"'));
          CoreEngine.recordAddressOrigin(ioAddressOrigins, sourceLanguageVersion, CoreEngine.IoAddressOwner.NewVariableIoAddress(systemIndex, variableIndex), addressTok);
        }
        initializer = FSharpOption<string>.None;
        if (CoreEngine.tryExpectQuiet(toks, pos, "="))
        {
          // The cursor is captured before the expression is read, so dha and the checks below
          // receive the token range [start, end) that the initializer covered.
          int start = pos.contents;
          string expression = CoreEngine.dgq(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
          CoreEngine.dha(toks, variableInitializerSpans, systemIndex, variableIndex, start, pos.contents);
          // These three checks run only for variables without an `at` address; addressed variables
          // skip them.
          if (address == null)
          {
            CoreEngine.dht(syntaxDiags, toks, sysPath, sourceLanguageVersion, name, start, pos.contents);
            CoreEngine.dhm(syntaxDiags, toks, sysPath, name, start, pos.contents);
            CoreEngine.dhf(syntaxDiags, toks, sysPath, name, start, pos.contents);
          }
          initializer = FSharpOption<string>.Some(expression);
        }
        else
        {
          if (address == null)
          {
            FSharpOption<CoreEngine.Tok> next = CoreEngine.tryPeekToken(toks, pos, null);
            if (next != null)
            {
              CoreEngine.Tok nextTok = next.Value;
              // dhb is reached only for a declaration with no address, no initializer and a `;` as
              // the very next token, for example `int32 count;`.
              bool isSemicolon = address == null && string.Equals(nextTok.duo, "OP") && string.Equals(nextTok.dup, ";");
              if (isSemicolon)
                CoreEngine.dhb(syntaxDiags, toks, sysPath, pos, name);
            }
          }
          // The `;` ends a declaration without an initializer. If it is missing, tryExpect reports
          // it and honours `recoverOnError`.
          CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
        }
        return new VariableDecl(name, typeName, address, initializer);
      }
      // Name-first form: the first token is the variable name.
      name = CoreEngine.parseName(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, knownNameSources, pos, null);
      // A bare `flag;` yields type bool. Only an explicit `: type` replaces it.
      typeName = "bool";
      if (CoreEngine.tryExpectQuiet(toks, pos, ":"))
      {
        Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>) new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s.%s"));
        string qualifiedName = format.Invoke(sysPath).Invoke(name);
        // dgt reads the type after `:`, and the qualified "sysPath.name" lets its diagnostics name
        // the variable.
        typeName = CoreEngine.dgt(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, qualifiedName);
      }
      address = (FSharpOption<string>) null;
      if (CoreEngine.tryExpectQuiet(toks, pos, "at"))
      {
        addressTok = CoreEngine.readToken(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
        address = FSharpOption<string>.Some(addressTok.dup.Trim('"'));
        CoreEngine.recordAddressOrigin(ioAddressOrigins, sourceLanguageVersion, CoreEngine.IoAddressOwner.NewVariableIoAddress(systemIndex, variableIndex), addressTok);
      }
      initializer = FSharpOption<string>.None;
      if (CoreEngine.tryExpectQuiet(toks, pos, "="))
      {
        int start = pos.contents;
        string expression = CoreEngine.dgq(recoverOnError, syntaxDiags, toks, sourceLanguageVersion, pos, null);
        CoreEngine.dha(toks, variableInitializerSpans, systemIndex, variableIndex, start, pos.contents);
        if (address == null)
        {
          CoreEngine.dht(syntaxDiags, toks, sysPath, sourceLanguageVersion, name, start, pos.contents);
          CoreEngine.dhm(syntaxDiags, toks, sysPath, name, start, pos.contents);
          CoreEngine.dhf(syntaxDiags, toks, sysPath, name, start, pos.contents);
        }
        initializer = FSharpOption<string>.Some(expression);
      }
      else
      {
        FSharpOption<CoreEngine.Tok> next = CoreEngine.tryPeekToken(toks, pos, null);
        if (next != null)
        {
          CoreEngine.Tok nextTok = next.Value;
          // `address == null` is folded into the condition here, so dhb fires under the same rule
          // as the type-first branch.
          bool isSemicolon = address == null && string.Equals(nextTok.duo, "OP") && string.Equals(nextTok.dup, ";");
          if (isSemicolon)
            CoreEngine.dhb(syntaxDiags, toks, sysPath, pos, name);
        }
        CoreEngine.tryExpect(recoverOnError, syntaxDiags, toks, sourceLines, sourceLanguageVersion, pos, ";");
      }
      return new VariableDecl(name, typeName, address, initializer);
    }

    /// <summary>
    /// Records an error-severity diagnostic for "sysPath.oName" at the token's position. The spec
    /// code is derived from `code` through defaultSpecCodeFor.
    /// </summary>
    internal static void dhv(bool recoverOnError, System.Collections.Generic.List<Diagnostic> syntaxDiags, string sysPath, string oName, string code, CoreEngine.Tok tok, string message, string hint)
    {
      System.Collections.Generic.List<Diagnostic> diagList = syntaxDiags;
      string diagCode = code;
      string specCode = CoreEngine.defaultSpecCodeFor(code);
      string severity = "error";
      Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>) new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s.%s"));
      string qualifiedName = format.Invoke(sysPath).Invoke(oName);
      // The four token fields carry the location reported with the diagnostic.
      Diagnostic diagnostic = new Diagnostic(diagCode, specCode, severity, qualifiedName, tok.duq, tok.dur, tok.dus, tok.dut, message, hint);
      diagList.Add(diagnostic);
      // The diagnostic is added before the throw, so a caller catching the exception still finds
      // it in `syntaxDiags`.
      if (!recoverOnError)
        throw new Ds2SyntaxException(code, message);
    }

    /// <summary>
    /// Same diagnostic construction as dhv, but failure is reported as a static-validation error.
    /// </summary>
    internal static void dhw(bool recoverOnError, System.Collections.Generic.List<Diagnostic> syntaxDiags, string sysPath, string oName, string code, CoreEngine.Tok tok, string message, string hint)
    {
      System.Collections.Generic.List<Diagnostic> diagList = syntaxDiags;
      string diagCode = code;
      string specCode = CoreEngine.defaultSpecCodeFor(code);
      string severity = "error";
      Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> format = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>) new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s.%s"));
      string qualifiedName = format.Invoke(sysPath).Invoke(oName);
      Diagnostic diagnostic = new Diagnostic(diagCode, specCode, severity, qualifiedName, tok.duq, tok.dur, tok.dus, tok.dut, message, hint);
      diagList.Add(diagnostic);
      // The exception carries a copied list of every diagnostic gathered so far, this one
      // included, not just the current message.
      if (!recoverOnError)
        throw new Ds2StaticValidationException(Microsoft.FSharp.Collections.SeqModule.ToList<Diagnostic>((System.Collections.Generic.IEnumerable<Diagnostic>) syntaxDiags));
    }
}
