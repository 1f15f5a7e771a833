/*
 * Function objects that CoreEngine uses to match call references to API declarations, pick systems
 * and flows by name, filter diagnostics, and type guard-expression references. Each type
 * subclasses FSharpFunc and receives everything it needs through its constructor, so the same
 * instance can be handed to F# list functions such as ListModule.TryFind. The chained wrappers
 * unpack a curried function one argument at a time, each step wrapping what the last one returned.
 * azw, azx and azz compare system names with every bracketed "[...]" run removed. baf puts
 * token-field typing in front of the general resolver that bae binds.
 */
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core {
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute((global::Microsoft.FSharp.Core.SourceConstructFlags)7)]
  public static partial class CoreEngine {
    /// <summary>
    /// Last link of a two-step curried chain. It forwards the int to the function azm got back from
    /// its first call, so the string given to azm and this int reach clo2 together as one result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azl : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azl(global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2)
      {
        this.clo2 = clo2;
      }
      public override string Invoke(int arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// First link of a curried string-then-int chain. Invoke applies clo1 to the string at once and
    /// wraps the function it returns in azl, so f("a")(3) through azm gives the same result as
    /// clo1.Invoke("a").Invoke(3).
    /// </summary>
    [global::System.Serializable]
    internal sealed class azm : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo1;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azm(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo1)
      {
        this.clo1 = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
      {
        // The first argument is applied here, before the int is known, so any work clo1 does for
        // that string happens once per string call.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner = this.clo1.Invoke(arg10);
        return new azl(inner);
      }
    }

    /// <summary>
    /// Predicate that picks diagnostics whose code is "DS2-E004" and whose Path equals the captured
    /// wPath. Static string.Equals compares ordinally and treats two nulls as equal, so a null
    /// wPath matches only diagnostics with a null Path.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azn : global::Microsoft.FSharp.Core.FSharpFunc<Diagnostic, bool> {
      public string wPath;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azn(string wPath)
      {
        this.wPath = wPath;
      }
      public override bool Invoke(Diagnostic d0)
      {
        // The code test comes first, so a diagnostic with another code returns false whatever its
        // path is.
        if (string.Equals(d0.Code, "DS2-E004"))
        {
          return string.Equals(d0.Path, this.wPath);
        }
        return false;
      }
    }

    /// <summary>
    /// Same rule as azn but for diagnostics coded "DS2-E017". A diagnostic matches only when both
    /// the code and the Path equal the captured values exactly, with no case folding.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azo : global::Microsoft.FSharp.Core.FSharpFunc<Diagnostic, bool> {
      public string wPath;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azo(string wPath)
      {
        this.wPath = wPath;
      }
      public override bool Invoke(Diagnostic d0)
      {
        if (string.Equals(d0.Code, "DS2-E017"))
        {
          return string.Equals(d0.Path, this.wPath);
        }
        return false;
      }
    }

    /// <summary>
    /// Second step of a string-then-int curried chain built by azq. It passes the int on to the
    /// function captured in clo2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azp : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azp(global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2)
      {
        this.clo2 = clo2;
      }
      public override string Invoke(int arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Takes the string argument, applies clo1 to it straight away and returns an azp around the
    /// result. The int that follows completes the call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azq : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo1;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azq(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo1)
      {
        this.clo1 = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner = this.clo1.Invoke(arg10);
        return new azp(inner);
      }
    }

    /// <summary>
    /// Last step of a two-string curried chain. The second string goes to the function that azs got
    /// by applying its first argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azr : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azr(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }
      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies clo1 to the first string and wraps the resulting string-to-string function in azr.
    /// Supplying both strings in turn gives clo1.Invoke(x).Invoke(y).
    /// </summary>
    [global::System.Serializable]
    internal sealed class azs : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azs(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = this.clo1.Invoke(arg10);
        return new azr(inner);
      }
    }

    /// <summary>
    /// Second step of a two-string curried chain created by azu. It forwards its argument unchanged
    /// to clo2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azt : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azt(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }
      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the first string to clo1 and returns the partial function inside an azt.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azu : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azu(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = this.clo1.Invoke(arg10);
        return new azt(inner);
      }
    }

    /// <summary>
    /// Matches an ApiDecl named apiRef that has neither a CommandRef nor a ShortcutRef. A null
    /// FSharpOption stands for None, so an API that carries either reference is rejected even when
    /// its name matches.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azv : global::Microsoft.FSharp.Core.FSharpFunc<ApiDecl, bool> {
      public string apiRef;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azv(string apiRef)
      {
        this.apiRef = apiRef;
      }
      public override bool Invoke(ApiDecl a)
      {
        if (string.Equals(a.Name, this.apiRef))
        {
          FSharpOption<string> route = a.CommandRef;
          // The ShortcutRef test runs only after CommandRef has proved to be None. A declaration
          // that sets just one of the two still fails.
          if (route == null)
          {
            FSharpOption<string> flow = a.ShortcutRef;
            return flow == null;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Maps a system to the API that a dotted call reference names inside it, or to None. The
    /// system name, with every "[...]" run removed, plus a dot must be an ordinal prefix of
    /// cleanCallRef. The text after that prefix is then looked up among ts.Apis with azv's rules.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azw : global::Microsoft.FSharp.Core.FSharpFunc<SystemDecl, FSharpOption<ApiDecl>> {
      public string cleanCallRef;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azw(string cleanCallRef)
      {
        this.cleanCallRef = cleanCallRef;
      }
      public override FSharpOption<ApiDecl> Invoke(SystemDecl ts)
      {
        // The regex deletes each shortest "[...]" run, so "Pump[2]" becomes "Pump" and the prefix
        // is "Pump.". The trailing dot stops "Pump" from matching a call to "PumpStation.Start".
        string sysPrefix = System.Text.RegularExpressions.Regex.Replace(ts.Name, "\\[[^\\]]*\\]", "") + ".";
        if (this.cleanCallRef.StartsWith(sysPrefix, global::System.StringComparison.Ordinal))
        {
          // Everything after the prefix becomes the API name, dots included. For "Pump.Start" with
          // prefix "Pump." that is "Start". For "Line.Pump.Start" with prefix "Line." it is
          // "Pump.Start", which matches only an API with that exact name.
          string apiRef = this.cleanCallRef[sysPrefix.Length..];
          // TryFind returns the first API in list order that passes azv, or None if none does.
          return ListModule.TryFind<ApiDecl>(new azv(apiRef), ts.Apis);
        }
        // A null FSharpOption is None, so systems whose prefix does not fit give no API.
        return null;
      }
    }

    /// <summary>
    /// Two-argument comparer that orders systems by the length of their names once every "[...]"
    /// run is removed, longest first. It returns 1 when b is longer, -1 when a is longer and 0 on
    /// equal lengths.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azx : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<SystemDecl, SystemDecl, int> {
      /// <summary>
      /// One shared instance is enough because the comparer captures no state. The static
      /// constructor creates it.
      /// </summary>
      internal static readonly azx egw;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azx()
      {
      }
      public override int Invoke(SystemDecl a, SystemDecl b)
      {
        int n = System.Text.RegularExpressions.Regex.Replace(b.Name, "\\[[^\\]]*\\]", "").Length;
        int m = System.Text.RegularExpressions.Regex.Replace(a.Name, "\\[[^\\]]*\\]", "").Length;
        // Sign of n minus m, without subtracting the two lengths. For a = "Line" (4) and b =
        // "Line.Pump" (9), n = 9 > m = 4 gives 1, so a sorts after b.
        return ((n > m) ? 1 : 0) - ((n < m) ? 1 : 0);
      }

      static azx()
      {
        azx.egw = new azx();
      }
    }

    /// <summary>
    /// Matches an ApiDecl whose name equals the whole cleanCallRef and that has neither a
    /// CommandRef nor a ShortcutRef. Unlike azw, nothing is stripped from the reference first, so
    /// it fits call references that carry no system prefix.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azy : global::Microsoft.FSharp.Core.FSharpFunc<ApiDecl, bool> {
      public string cleanCallRef;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azy(string cleanCallRef)
      {
        this.cleanCallRef = cleanCallRef;
      }
      public override bool Invoke(ApiDecl a)
      {
        if (string.Equals(a.Name, this.cleanCallRef))
        {
          FSharpOption<string> route = a.CommandRef;
          if (route == null)
          {
            FSharpOption<string> flow = a.ShortcutRef;
            return flow == null;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// True for a system whose name, with every "[...]" run removed, equals sysRef exactly. So
    /// "Pump[1]" and "Pump[2]" both match "Pump", and the first one in list order wins when used
    /// with a find.
    /// </summary>
    [global::System.Serializable]
    internal sealed class azz : global::Microsoft.FSharp.Core.FSharpFunc<SystemDecl, bool> {
      public string sysRef;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal azz(string sysRef)
      {
        this.sysRef = sysRef;
      }
      public override bool Invoke(SystemDecl ts)
      {
        // Only the system name is stripped, not sysRef. A sysRef that still holds brackets never
        // matches.
        return string.Equals(System.Text.RegularExpressions.Regex.Replace(ts.Name, "\\[[^\\]]*\\]", ""), this.sysRef);
      }
    }

    /// <summary>
    /// Same test as azv: the name must equal apiRef, and CommandRef and ShortcutRef must both be
    /// None.
    /// </summary>
    [global::System.Serializable]
    internal sealed class baa : global::Microsoft.FSharp.Core.FSharpFunc<ApiDecl, bool> {
      public string apiRef;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal baa(string apiRef)
      {
        this.apiRef = apiRef;
      }
      public override bool Invoke(ApiDecl a)
      {
        if (string.Equals(a.Name, this.apiRef))
        {
          FSharpOption<string> route = a.CommandRef;
          if (route == null)
          {
            FSharpOption<string> flow = a.ShortcutRef;
            return flow == null;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Same test as azv and baa: the name must equal apiRef exactly and neither command nor
    /// shortcut reference may be set.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bab : global::Microsoft.FSharp.Core.FSharpFunc<ApiDecl, bool> {
      public string apiRef;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bab(string apiRef)
      {
        this.apiRef = apiRef;
      }
      public override bool Invoke(ApiDecl a)
      {
        if (string.Equals(a.Name, this.apiRef))
        {
          FSharpOption<string> route = a.CommandRef;
          if (route == null)
          {
            FSharpOption<string> flow = a.ShortcutRef;
            return flow == null;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Matches a FlowDecl whose Name equals fn under ordinal, case-sensitive comparison.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bac : global::Microsoft.FSharp.Core.FSharpFunc<FlowDecl, bool> {
      public string fn;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bac(string fn)
      {
        this.fn = fn;
      }
      public override bool Invoke(FlowDecl fl)
      {
        return string.Equals(fl.Name, this.fn);
      }
    }

    /// <summary>
    /// Projection from a dimension declaration to its VarName. It holds no state, so the single
    /// static instance egx is reused.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bad : global::Microsoft.FSharp.Core.FSharpFunc<DimensionDecl, string> {
      internal static readonly bad egx;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bad()
      {
      }
      public override string Invoke(DimensionDecl d)
      {
        return d.VarName;
      }

      static bad()
      {
        bad.egx = new bad();
      }
    }

    /// <summary>
    /// Binds a project, system index, optional flow index and bound names so that a resolver taking
    /// only a Reference can call expressionResolve. A null flowIndexOpt means None.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bae : global::Microsoft.FSharp.Core.FSharpFunc<GuardExpressions.Reference, FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>> {
      public int systemIndex;
      public FSharpOption<int> flowIndexOpt;
      /// <summary>
      /// Names forwarded as given to expressionResolve with each reference. This type does not read
      /// them itself.
      /// </summary>
      public FSharpList<string> boundNames;
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public ProjectDecl project;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bae(int systemIndex, FSharpOption<int> flowIndexOpt, FSharpList<string> boundNames, ProjectDecl project)
      {
        this.systemIndex = systemIndex;
        this.flowIndexOpt = flowIndexOpt;
        this.boundNames = boundNames;
        this.project = project;
      }
      /// <summary>
      /// The captured values are passed through unchanged, so every call with the same reference
      /// gets whatever expressionResolve returns for that context.
      /// </summary>
      public override FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem> Invoke(GuardExpressions.Reference reference)
      {
        return expressionResolve(this.project, this.systemIndex, this.flowIndexOpt, this.boundNames, reference);
      }
    }

    /// <summary>
    /// Resolver placed in front of baseResolve that types references of the exact form token.field,
    /// with no indices on either segment, from productFieldTypes. Any other shape of reference goes
    /// to baseResolve unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class baf : global::Microsoft.FSharp.Core.FSharpFunc<GuardExpressions.Reference, FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>> {
      /// <summary>
      /// Maps a field name to its type text. Only "bool", "int32", "float32" and "string" give a
      /// type. Any other text is reported the same way as a missing key.
      /// </summary>
      public Dictionary<string, string> productFieldTypes;
      public FSharpFunc<GuardExpressions.Reference, FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>> baseResolve;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal baf(Dictionary<string, string> productFieldTypes, FSharpFunc<GuardExpressions.Reference, FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>> baseResolve)
      {
        this.productFieldTypes = productFieldTypes;
        this.baseResolve = baseResolve;
      }
      public override FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem> Invoke(GuardExpressions.Reference reference)
      {
        FSharpList<GuardExpressions.Segment> parts = reference.Segments;
        // A non-null TailOrNull means the list has at least one element. This test and the next
        // two together require exactly two segments.
        if (parts.TailOrNull != null)
        {
          FSharpList<GuardExpressions.Segment> rest = parts.TailOrNull;
          if (rest.TailOrNull != null)
          {
            FSharpList<GuardExpressions.Segment> rest2 = rest.TailOrNull;
            // rest2 is empty, so there is no third segment. A reference such as token.a.b has
            // three segments and falls through to baseResolve.
            if (rest2.TailOrNull == null)
            {
              GuardExpressions.Segment second = rest.HeadOrDefault;
              GuardExpressions.Segment first = parts.HeadOrDefault;
              // An empty Indices list has a null tail, so both segments must be unindexed.
              // token.items[0] is therefore left to baseResolve.
              if (string.Equals(first.Name, "token") && first.Indices.TailOrNull == null && second.Indices.TailOrNull == null)
              {
                second = rest.HeadOrDefault;
                first = parts.HeadOrDefault;
                string t = null;
                // For token.count with {"count": "int32"}, the lookup finds "int32" and the
                // branches below return Ok Int32.
                if (this.productFieldTypes.TryGetValue(second.Name, out t))
                {
                  if (string.Equals(t, "bool"))
                  {
                    return FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>.NewOk(GuardExpressions.ScalarType.Bool);
                  }
                  else
                  {
                    if (string.Equals(t, "int32"))
                    {
                      return FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>.NewOk(GuardExpressions.ScalarType.Int32);
                    }
                    else
                    {
                      if (string.Equals(t, "float32"))
                      {
                        return FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>.NewOk(GuardExpressions.ScalarType.Float32);
                      }
                      else
                      {
                        if (string.Equals(t, "string"))
                        {
                          return FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>.NewOk(GuardExpressions.ScalarType.String);
                        }
                      }
                    }
                  }
                }
                // Reached for a missing key or for an unlisted type text, for example {"level":
                // "float64"}. The Unresolved problem carries the reference's token and a message
                // such as "Undeclared token field 'token.level'".
                return FSharpResult<GuardExpressions.ScalarType, GuardExpressions.Problem>.NewError(new GuardExpressions.Problem(GuardExpressions.ProblemKind.Unresolved, reference.Token, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Undeclared token field \'token.%s\'")).Invoke(second.Name)));
              }
            }
          }
        }
        // Fallback for every reference that is not exactly two unindexed segments starting with
        // "token".
        return this.baseResolve.Invoke(reference);
      }
    }

    /// <summary>
    /// Last step of a four-string curried chain that starts at baj. It passes the fourth string to
    /// clo4.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bag : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bag(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4)
      {
        this.clo4 = clo4;
      }
      public override string Invoke(string arg40)
      {
        return this.clo4.Invoke(arg40);
      }
    }

    /// <summary>
    /// Third step of the baj chain. It applies the third string and wraps the function it gets back
    /// in bag.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bah : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bah(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3)
      {
        this.clo3 = clo3;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg30)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = this.clo3.Invoke(arg30);
        return new bag(inner);
      }
    }

    /// <summary>
    /// Second step of the baj chain. It applies the second string to clo2 and returns a bah that
    /// waits for the third.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bai : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bai(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2)
      {
        this.clo2 = clo2;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg20)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner = this.clo2.Invoke(arg20);
        return new bah(inner);
      }
    }

    /// <summary>
    /// Entry to a four-string curried chain. Each Invoke applies one argument and wraps the rest in
    /// the next type (bai, then bah, then bag), so four calls in order give clo1 applied to all
    /// four strings.
    /// </summary>
    [global::System.Serializable]
    internal sealed class baj : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal baj(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1)
      {
        this.clo1 = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg10)
      {
        // Only the first string is applied here. clo1 sees the other three strings only as the
        // later steps of the chain are called.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner = this.clo1.Invoke(arg10);
        return new bai(inner);
      }
    }

    /// <summary>
    /// Second step of a two-string curried chain begun by bal. It forwards the string to clo2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bak : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bak(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }
      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the first string to clo1 and wraps the string-to-string result in bak.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bal : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bal(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = this.clo1.Invoke(arg10);
        return new bak(inner);
      }
    }

    /// <summary>
    /// Fourth and last step of the chain that bao and ban build. It forwards the final string to
    /// clo4.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bam : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bam(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4)
      {
        this.clo4 = clo4;
      }
      public override string Invoke(string arg40)
      {
        return this.clo4.Invoke(arg40);
      }
    }

    /// <summary>
    /// Applies the third string of a four-string curried chain and wraps the result in bam.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ban : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ban(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3)
      {
        this.clo3 = clo3;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg30)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = this.clo3.Invoke(arg30);
        return new bam(inner);
      }
    }

    /// <summary>
    /// Applies the second string of a four-string curried chain and returns a ban that waits for
    /// the third.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bao : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bao(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2)
      {
        this.clo2 = clo2;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg20)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner = this.clo2.Invoke(arg20);
        return new ban(inner);
      }
    }

    [global::System.Serializable]
    internal sealed partial class bap : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> {
      /// <summary>
      /// Four-string curried function held for later application. Its shape matches the one bao
      /// receives after the first string is applied.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute((global::System.Diagnostics.DebuggerBrowsableState)0)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bap(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1)
      {
        this.clo1 = clo1;
      }
    }
  }
}
