/*
 * Function objects that AasxPackageEngine passes to F# collection and option functions. They fall
 * into five groups: adapters that feed a curried string function one argument at a time,
 * predicates that pick error diagnostics, selectors and filters over (path, bytes) package
 * entries, extractors that read one named property from submodel JSON, and closures that capture
 * the package environment. Each class derives from FSharpFunc, so F# code can call it like any
 * lambda. Classes with no state share one static Instance. Classes with state get their captured
 * values through the constructor and keep them in public fields that are never reassigned
 * afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Xml.Linq;
using Melronor;
using Melronor.Aas;
using Melronor.Codegen;
using Melronor.Ir;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Melronor.Core;

namespace Melronor.Aas
{
  public static partial class AasxPackageEngine
  {
    /// <summary>
    /// First stage of a chain that takes a four-argument curried string function and applies it one
    /// string at a time. This stage forwards the second argument and wraps what is left in
    /// ChainedStringFactory17.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurryStage2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      /// <summary>
      /// The curried function still waiting for its remaining three strings. It is set once by the
      /// constructor.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurryStage2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg20)
      {
        // Applying Inner here runs that partial application straight away, not when the final
        // string arrives. Any work Inner does per argument therefore happens at this stage.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo = this.Inner.Invoke(arg20);
        // Wrapping the partial result keeps the chain going, so the caller gets back another
        // FSharpFunc that accepts the next string.
        return new global::Melronor.Aas.AasxPackageEngine.ChainedStringFactory17(clo);
      }
    }

    /// <summary>
    /// Entry point of the ChainedStringFactory17 chain. Calling
    /// f.Invoke(a).Invoke(b).Invoke(c).Invoke(d) passes a through here and b through CurryStage2,
    /// and returns the same string as calling Inner with a, b, c and d.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurryStage1 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurryStage1(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg10)
      {
        // Applies the wrapped four-argument function to its first string, which leaves a
        // three-argument function.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo = this.Inner.Invoke(arg10);
        // Hands that three-argument remainder to CurryStage2, which consumes the second string.
        return new global::Melronor.Aas.AasxPackageEngine.CurryStage2(clo);
      }
    }

    /// <summary>
    /// Last link of the Alt chain. It receives the final string and returns the finished result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPassThrough : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringPassThrough(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Forwards the last string unchanged. The returned value is exactly what Inner produces, and
      /// this class adds no logic of its own.
      /// </summary>
      public override string Invoke(string arg40)
      {
        return this.Inner.Invoke(arg40);
      }
    }

    /// <summary>
    /// Third stage of the Alt chain. It consumes the third string and leaves a one-argument
    /// function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurryStage3 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurryStage3(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg30)
      {
        // For a chain started as f.Invoke(a).Invoke(b), the call Invoke(c) lands here with c.
        // Inner already carries a and b.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo = this.Inner.Invoke(arg30);
        return new global::Melronor.Aas.AasxPackageEngine.StringPassThrough(clo);
      }
    }

    /// <summary>
    /// Second stage of the chain that starts at CurryStage1Alt. Its shape is the same as
    /// CurryStage2, but it continues into CurryStage3 rather than ChainedStringFactory17.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurryStage2Alt : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurryStage2Alt(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg20)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo = this.Inner.Invoke(arg20);
        return new global::Melronor.Aas.AasxPackageEngine.CurryStage3(clo);
      }
    }

    /// <summary>
    /// Entry of a chain whose stages are CurryStage1Alt, CurryStage2Alt, CurryStage3 and
    /// StringPassThrough. Each stage strips off one string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurryStage1Alt : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurryStage1Alt(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg10)
      {
        // Partially applies the first string. After this, three strings remain to be supplied
        // through the later stages.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo = this.Inner.Invoke(arg10);
        return new global::Melronor.Aas.AasxPackageEngine.CurryStage2Alt(clo);
      }
    }

    /// <summary>
    /// Final link for the two-stage chain that starts at CurryStage2Second. It returns whatever the
    /// captured one-argument function yields.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPassThroughAlt : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringPassThroughAlt(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Adapter for a two-argument curried string function. The first Invoke applies one string, and
    /// the second Invoke goes through StringPassThroughAlt.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurryStage2Second : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurryStage2Second(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        // Produces the one-argument remainder of Inner after its first string.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo = this.Inner.Invoke(arg10);
        return new global::Melronor.Aas.AasxPackageEngine.StringPassThroughAlt(clo);
      }
    }

    /// <summary>
    /// Final link of the Third chain. It forwards the last string to the captured function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPassThroughSecond : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringPassThroughSecond(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg40)
      {
        return this.Inner.Invoke(arg40);
      }
    }

    /// <summary>
    /// Third stage of the Third chain. It applies the third string and wraps the result in
    /// StringPassThroughSecond.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurryStage3Alt : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurryStage3Alt(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg30)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo = this.Inner.Invoke(arg30);
        return new global::Melronor.Aas.AasxPackageEngine.StringPassThroughSecond(clo);
      }
    }

    /// <summary>
    /// Second stage of the Third chain, reached from CurryStage1Third.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurryStage2Third : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurryStage2Third(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg20)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo = this.Inner.Invoke(arg20);
        return new global::Melronor.Aas.AasxPackageEngine.CurryStage3Alt(clo);
      }
    }

    /// <summary>
    /// Entry of a third four-string chain, with the stages CurryStage1Third, CurryStage2Third,
    /// CurryStage3Alt and StringPassThroughSecond. It behaves the same as the other four-stage
    /// chains, but it ends in a different set of wrapper classes.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurryStage1Third : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CurryStage1Third(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo = this.Inner.Invoke(arg10);
        return new global::Melronor.Aas.AasxPackageEngine.CurryStage2Third(clo);
      }
    }

    /// <summary>
    /// Predicate that keeps only error diagnostics. The five ErrorDiagnosticFilter classes all use
    /// the same test.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErrorDiagnosticFilter1 : global::Microsoft.FSharp.Core.FSharpFunc<Diagnostic, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ErrorDiagnosticFilter1()
      {
      }

      public override bool Invoke(Diagnostic d)
      {
        // The comparison is ordinal and ignores case. "Error" and "ERROR" both match, while
        // "warning", "fatal" and "errors" do not.
        return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
      }

      /// <summary>
      /// The predicate holds no state, so one shared instance serves every call.
      /// </summary>
      internal static readonly global::Melronor.Aas.AasxPackageEngine.ErrorDiagnosticFilter1 Instance = new global::Melronor.Aas.AasxPackageEngine.ErrorDiagnosticFilter1();
    }

    /// <summary>
    /// Same severity test as ErrorDiagnosticFilter1, kept as its own class so it has its own shared
    /// instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErrorDiagnosticFilter2 : global::Microsoft.FSharp.Core.FSharpFunc<Diagnostic, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ErrorDiagnosticFilter2()
      {
      }

      public override bool Invoke(Diagnostic d)
      {
        return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
      }

      internal static readonly global::Melronor.Aas.AasxPackageEngine.ErrorDiagnosticFilter2 Instance = new global::Melronor.Aas.AasxPackageEngine.ErrorDiagnosticFilter2();
    }

    /// <summary>
    /// Chooser over package entries given as (path, bytes) pairs. It keeps the bytes of
    /// supplementary .ds2 files and drops the path.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SupplementaryDs2Selector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, byte[]>, global::Microsoft.FSharp.Core.FSharpOption<byte[]>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SupplementaryDs2Selector()
      {
      }

      public override FSharpOption<byte[]> Invoke(Tuple<string, byte[]> tupledArg)
      {
        string item = tupledArg.Item1;
        byte[] item2 = tupledArg.Item2;
        // Both tests ignore case. "AASX/Suppl/model.DS2" matches. "aasx/suppl/model.ds2.bak" and
        // "aasx/other/model.ds2" do not. A nested path such as "aasx/suppl/a/b.ds2" also matches,
        // because only the prefix and the suffix are checked.
        if (item.StartsWith("aasx/suppl/", StringComparison.OrdinalIgnoreCase) && item.EndsWith(".ds2", StringComparison.OrdinalIgnoreCase))
        {
          return FSharpOption<byte[]>.Some(item2);
        }
        // F# represents None as null, so a chooser such as List.choose skips this entry.
        return null;
      }

      internal static readonly global::Melronor.Aas.AasxPackageEngine.SupplementaryDs2Selector Instance = new global::Melronor.Aas.AasxPackageEngine.SupplementaryDs2Selector();
    }

    /// <summary>
    /// Reads the CanonicalDslSource property from a submodel given as JSON. Nodes that are not
    /// objects give None.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CanonicalDslSourceExtractor : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CanonicalDslSourceExtractor()
      {
      }

      public override FSharpOption<string> Invoke(JsonNode n)
      {
        // tryExtractPropFromSmJson needs a JsonObject. A null node, an array or a scalar value
        // goes straight to None without that helper being called.
        if (n != null && n is JsonObject)
        {
          // The result is whatever option the helper returns for that property name. This class
          // does not change it.
          return global::Melronor.Aas.AasxPackageEngine.tryExtractPropFromSmJson(n.AsObject(), "CanonicalDslSource");
        }
        return null;
      }

      internal static readonly global::Melronor.Aas.AasxPackageEngine.CanonicalDslSourceExtractor Instance = new global::Melronor.Aas.AasxPackageEngine.CanonicalDslSourceExtractor();
    }

    /// <summary>
    /// Same pattern as CanonicalDslSourceExtractor, but it looks up the SourceSha256 property.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SourceSha256Extractor : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SourceSha256Extractor()
      {
      }

      public override FSharpOption<string> Invoke(JsonNode n)
      {
        if (n != null && n is JsonObject)
        {
          // Only the property name differs from CanonicalDslSourceExtractor. The object check and
          // the None result for other nodes are the same.
          return global::Melronor.Aas.AasxPackageEngine.tryExtractPropFromSmJson(n.AsObject(), "SourceSha256");
        }
        return null;
      }

      internal static readonly global::Melronor.Aas.AasxPackageEngine.SourceSha256Extractor Instance = new global::Melronor.Aas.AasxPackageEngine.SourceSha256Extractor();
    }

    /// <summary>
    /// Another copy of the case-insensitive "error" severity predicate, with its own static
    /// instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErrorDiagnosticFilter3 : global::Microsoft.FSharp.Core.FSharpFunc<Diagnostic, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ErrorDiagnosticFilter3()
      {
      }

      public override bool Invoke(Diagnostic d)
      {
        return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
      }

      internal static readonly global::Melronor.Aas.AasxPackageEngine.ErrorDiagnosticFilter3 Instance = new global::Melronor.Aas.AasxPackageEngine.ErrorDiagnosticFilter3();
    }

    /// <summary>
    /// The same "error" test again. A diagnostic whose severity is "Error" passes, and one whose
    /// severity is "info" does not.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErrorDiagnosticFilter4 : global::Microsoft.FSharp.Core.FSharpFunc<Diagnostic, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ErrorDiagnosticFilter4()
      {
      }

      public override bool Invoke(Diagnostic d)
      {
        return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
      }

      internal static readonly global::Melronor.Aas.AasxPackageEngine.ErrorDiagnosticFilter4 Instance = new global::Melronor.Aas.AasxPackageEngine.ErrorDiagnosticFilter4();
    }

    /// <summary>
    /// Fifth copy of the severity predicate. If the matching rule changes, all five classes need
    /// the same change.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErrorDiagnosticFilter5 : global::Microsoft.FSharp.Core.FSharpFunc<Diagnostic, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ErrorDiagnosticFilter5()
      {
      }

      public override bool Invoke(Diagnostic d)
      {
        return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
      }

      internal static readonly global::Melronor.Aas.AasxPackageEngine.ErrorDiagnosticFilter5 Instance = new global::Melronor.Aas.AasxPackageEngine.ErrorDiagnosticFilter5();
    }

    /// <summary>
    /// Filter over (path, bytes) entries that keeps the entries not listed in builtFiles, plus the
    /// thumbnail.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NonBuiltFileFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, byte[]>, bool>
    {
      /// <summary>
      /// Map whose keys are the paths counted as already built. An entry with one of these paths is
      /// rejected, whatever its bytes are.
      /// </summary>
      public FSharpMap<string, byte[]> builtFiles;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NonBuiltFileFilter(FSharpMap<string, byte[]> builtFiles)
      {
        this.builtFiles = builtFiles;
      }

      public override bool Invoke(Tuple<string, byte[]> tupledArg)
      {
        string item = tupledArg.Item1;
        byte[] item2 = tupledArg.Item2;
        // This comparison is ordinal and case-sensitive, unlike the selector above. The thumbnail
        // path is kept even when builtFiles also contains it, while a path that differs only in
        // letter case falls through to the map test.
        if (string.Equals(item, "aasx/ds_aasx_thumbnail_icon.png"))
        {
          return true;
        }
        // Example: if builtFiles has the key "aasx/a.json", the entry ("aasx/a.json", …) gives
        // false and ("aasx/b.json", …) gives true. F# Map keys compare ordinally, so "AASX/a.json"
        // is not found and the entry is kept.
        return !MapModule.ContainsKey<string, byte[]>(item, this.builtFiles);
      }
    }

    /// <summary>
    /// Predicate on submodel ids that closes over the package environment.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EnvironmentSmIdPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      /// <summary>
      /// Environment value passed in by the constructor and handed unchanged to every Invoke call.
      /// </summary>
      public bno<FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpMap<string, JsonObject>, FSharpMap<string, JsonArray>, FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpList<Tuple<string, string, string>>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, global::System.Collections.Generic.Dictionary<string, XElement>, FSharpList<Tuple<string, byte[]>>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, global::System.Collections.Generic.Dictionary<string, XElement>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, FSharpMap<string, FSharpList<string>>, global::System.Collections.Generic.Dictionary<string, XElement>, bool, FSharpList<string>> env;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EnvironmentSmIdPredicate(bno<FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpMap<string, JsonObject>, FSharpMap<string, JsonArray>, FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpList<Tuple<string, string, string>>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, global::System.Collections.Generic.Dictionary<string, XElement>, FSharpList<Tuple<string, byte[]>>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, global::System.Collections.Generic.Dictionary<string, XElement>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, FSharpMap<string, FSharpList<string>>, global::System.Collections.Generic.Dictionary<string, XElement>, bool, FSharpList<string>> env)
      {
        this.env = env;
      }

      public override bool Invoke(string smId)
      {
        // The answer comes entirely from IsNameplateSubmodelReference for this environment and id,
        // and this class keeps no per-call state. The same id checked against the same env
        // therefore goes through the same lookup each time.
        return global::Melronor.Aas.AasxPackageEngine.IsNameplateSubmodelReference(env, smId);
      }
    }

    /// <summary>
    /// Holds the captured environment and maps a system name to the system uid the package kept
    /// for it ("" when it kept none).
    /// </summary>
    [global::System.Serializable]
    internal sealed class EnvironmentCapture : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      public bno<FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpMap<string, JsonObject>, FSharpMap<string, JsonArray>, FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpList<Tuple<string, string, string>>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, global::System.Collections.Generic.Dictionary<string, XElement>, FSharpList<Tuple<string, byte[]>>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, global::System.Collections.Generic.Dictionary<string, XElement>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, FSharpMap<string, FSharpList<string>>, global::System.Collections.Generic.Dictionary<string, XElement>, bool, FSharpList<string>> env;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EnvironmentCapture(bno<FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpMap<string, JsonObject>, FSharpMap<string, JsonArray>, FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpList<Tuple<string, string, string>>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, global::System.Collections.Generic.Dictionary<string, XElement>, FSharpList<Tuple<string, byte[]>>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, global::System.Collections.Generic.Dictionary<string, XElement>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, FSharpMap<string, FSharpList<string>>, global::System.Collections.Generic.Dictionary<string, XElement>, bool, FSharpList<string>> env)
      {
        this.env = env;
      }
        /// <summary>
        /// If BaseSystemUids maps "Pump" to "u1", then "Pump" gives "u1". "Valve" and "pump" give
        /// "", because the F# map compares its keys ordinally and case-sensitively.
        /// </summary>
        public override string Invoke(string systemName)
        {
          // MapModule.TryFind reports a missing key as None, which is null at this level.
          FSharpOption<string> uid = MapModule.TryFind(systemName, env.BaseSystemUids);
          // Turning None into "" means callers always receive a string, so they can test for an
          // empty value instead of handling an option.
          return uid != null ? uid.Value : "";
        }
    }

    /// <summary>
    /// Projection that returns the list stored in a map entry, for maps from strings to string
    /// lists.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KeyValueListSelector : global::Microsoft.FSharp.Core.FSharpFunc<KeyValuePair<string, FSharpList<string>>, FSharpList<string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal KeyValueListSelector()
      {
      }

      public override FSharpList<string> Invoke(KeyValuePair<string, FSharpList<string>> kv)
      {
        // Only the list is returned and the key is dropped. Two entries holding equal lists
        // therefore cannot be told apart in the output.
        return kv.Value;
      }

      /// <summary>
      /// The projection holds no state, so one instance is shared.
      /// </summary>
      internal static readonly global::Melronor.Aas.AasxPackageEngine.KeyValueListSelector Instance = new global::Melronor.Aas.AasxPackageEngine.KeyValueListSelector();
    }

    [global::System.Serializable]
    internal sealed partial class AssignedSysRefsFilter : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      /// <summary>
      /// Package environment captured together with the set below, and set when the closure is
      /// built.
      /// </summary>
      public bno<FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpMap<string, JsonObject>, FSharpMap<string, JsonArray>, FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpList<Tuple<string, string, string>>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, global::System.Collections.Generic.Dictionary<string, XElement>, FSharpList<Tuple<string, byte[]>>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, global::System.Collections.Generic.Dictionary<string, XElement>, global::System.Collections.Generic.Dictionary<string, JsonObject>, FSharpList<string>, FSharpMap<string, FSharpList<string>>, global::System.Collections.Generic.Dictionary<string, XElement>, bool, FSharpList<string>> env;

      /// <summary>
      /// String set captured with the environment. FSharpSet keeps each string once and compares
      /// strings ordinally, so membership is exact and case-sensitive.
      /// </summary>
      public FSharpSet<string> assignedSysRefs;
    }
  }
}
