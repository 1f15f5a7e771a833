/*
 * Implements the interface entry points of an LD XML scan runner, plus the small function objects
 * it works with. The runner keeps per-scan state in immutable F# maps and lists: scheduled
 * programs, variable maps, function-block instances, previous edge values, an optional pending
 * snapshot and a scan counter. Both PrepareScan and PrepareObservedScan go through the instance's
 * prepareScan; only the observed path passes record and operand capacities and keeps the returned
 * trace. The function objects turn input pins into sort keys, split and filter those pins, test
 * scalar values and map keys, map pouInstance XML elements to program definitions, and hash source
 * text. Curried forwarding wrappers pass arguments one at a time to inner functions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Rt;
using Melronor.Ir;

namespace Melronor.ArtifactScan
{
  public static partial class ArtifactScanLd
  {
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class LdXmlScanRunner : IArtifactInstructionObserver, IArtifactScanRunner
    {
      /// <summary>
      /// Each entry pairs an instance name with a parsed POU definition, the same shape
      /// ProgramInstanceMapper yields for a matched pouInstance element.
      /// </summary>
      internal FSharpList<Tuple<string, ParsedPouDef>> scheduledPrograms;
      internal string progName;
      internal FSharpMap<string, ParsedPouDef> fbDefs;
      internal FSharpMap<string, Tuple<string, string>> declMeta;
      internal FSharpMap<string, ScalarValue> scratchVars;
      internal FSharpMap<string, ScalarValue> committed;
      /// <summary>
      /// Keyed by name; each value pairs a string with that instance's own name-to-scalar map.
      /// </summary>
      internal FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>> committedFbInstances;
      /// <summary>
      /// Keyed by a (string, int) pair, holding one boolean per key.
      /// </summary>
      internal FSharpMap<Tuple<string, int>, bool> committedEdgePrev;
      /// <summary>
      /// An F# option, so null means None; when present it holds a long plus maps of the same
      /// shapes as scanIdx, committedFbInstances and committedEdgePrev.
      /// </summary>
      internal FSharpOption<Tuple<long, FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>, FSharpMap<Tuple<string, int>, bool>>> pendingInternalState;
      internal long scanIdx;
      internal object gate;
      /// <summary>
      /// Lazy runs its factory at most once, on the first read of Value, and returns the cached
      /// string after that.
      /// </summary>
      internal Lazy<string> sourceUtf8Sha256;
      string IArtifactScanRunner.ProgramName => progName;
      string IArtifactScanRunner.BackendKind => "LD_XML_SCAN";
      int IArtifactScanRunner.UsesModelStep => 0;
      /// <summary>
      /// A null FSharpOption is None, so prepareScan gets no observation capacities; only the
      /// prepared scan (Item1) is returned and Item2 is ignored.
      /// </summary>
      PreparedArtifactScan IArtifactScanRunner.PrepareScan()
      {
        LdXmlScanRunner _ = this;
        return _.prepareScan(null).Item1;
      }
      /// <summary>
      /// Both bounds are inclusive: 0 and 65536 records are accepted, 65537 or -1 throws before any
      /// preparation work is done.
      /// </summary>
      ObservedArtifactScan IArtifactInstructionObserver.PrepareObservedScan(int maxRecords, int maxOperandReads)
      {
        LdXmlScanRunner _ = this;
        if (maxRecords < 0 || maxRecords > 65536) throw new ArgumentOutOfRangeException("maxRecords", "LD observation record capacity must be in 0..65536.");
        if (maxOperandReads < 0 || maxOperandReads > 262144) throw new ArgumentOutOfRangeException("maxOperandReads", "LD observation operand capacity must be in 0..262144.");
        Tuple<PreparedArtifactScan, FSharpOption<ArtifactInstructionTrace>> tuple;
        Tuple<int, int> tupledArg = new Tuple<int, int>(maxRecords, maxOperandReads);
        // The capacities travel as Some((maxRecords, maxOperandReads)). Reading item2.Value below
        // assumes prepareScan returns a trace whenever capacities are supplied.
        tuple = _.prepareScan(FSharpOption<Tuple<int, int>>.Some(tupledArg));
        PreparedArtifactScan item = tuple.Item1;
        FSharpOption<ArtifactInstructionTrace> item2 = tuple.Item2;
        return new ObservedArtifactScan(item, item2.Value);
      }
    }

    internal sealed partial class IndexedPairClosure : OptimizedClosures.FSharpFunc<int, Tuple<string, FSharpList<InConn>>, Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>>>
    {
      /// <summary>
      /// Builds a sort key (group, number, declOrd) for an input pin, and passes the original name
      /// and connections through unchanged. A bare "IN" gives (0, 0, declOrd). "IN3" gives (0, 3,
      /// declOrd). Any other name, including "INA" or "EN", gives (1, declOrd, declOrd). Compared
      /// as tuples, the numbered IN pins come first in numeric order, and the rest follow in
      /// declaration order. declOrd breaks ties such as "IN" and "IN0". The name must be non-null,
      /// because Trim is called on it.
      /// </summary>
      public override Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>> Invoke(int declOrd, Tuple<string, FSharpList<InConn>> tupledArg)
      {
        string name = tupledArg.Item1;
        FSharpList<InConn> conns = tupledArg.Item2;
        // Trimming and uppercasing are used only for classification. "in2" and " IN2 " are
        // therefore treated like "IN2", while the returned tuple still carries the name as given.
        string text = name.Trim().ToUpperInvariant();
        int item = 0;
        int item2 = 0;
        int item3 = 0;
        if (string.Equals(text, "IN"))
        {
          item = 0;
          item2 = 0;
          item3 = declOrd;
        }
        else if (text.StartsWith("IN", StringComparison.Ordinal))
        {
          int result = 0;
          // NumberStyles.Integer permits surrounding whitespace and a leading sign. "IN 2"
          // therefore parses as 2, and "IN-1" as -1, which sorts ahead of a bare "IN".
          if (int.TryParse(text.Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
          {
            item = 0;
            item2 = result;
            item3 = declOrd;
          }
          else
          {
            item = 1;
            item2 = declOrd;
            item3 = declOrd;
          }
        }
        else
        {
          item = 1;
          item2 = declOrd;
          item3 = declOrd;
        }
        return new Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>>(new Tuple<int, int, int>(item, item2, item3), new Tuple<string, FSharpList<InConn>>(name, conns));
      }

      /// <summary>
      /// The closure holds no state, so this one shared instance can be reused by every caller.
      /// </summary>
      internal static readonly IndexedPairClosure Default = new IndexedPairClosure();
    }

    /// <summary>
    /// Resolves a port type for one pin by calling FirstConnectionPortType with the captured POU,
    /// net ordinal, element lookup and port-type table. The pin's connection list is passed along,
    /// and so is a qualified name made from rawTy, a dot and the pin name. For example, rawTy "FB1"
    /// and pin "IN" give "FB1.IN". The returned option is whatever that call yields.
    /// </summary>
    [Serializable]
    internal sealed class PortTypeResolver : FSharpFunc<Tuple<string, FSharpList<InConn>>, FSharpOption<string>>
    {
      public ParsedPouDef pou;

      public int netOrd;

      public IDictionary<int, LdElement> byId;

      public Dictionary<Tuple<int, string>, string> portTypes;

      public string rawTy;

      [DebuggerNonUserCode]
      internal PortTypeResolver(ParsedPouDef pou, int netOrd, IDictionary<int, LdElement> byId, Dictionary<Tuple<int, string>, string> portTypes, string rawTy)
      {
        this.pou = pou;
        this.netOrd = netOrd;
        this.byId = byId;
        this.portTypes = portTypes;
        this.rawTy = rawTy;
      }

      public override FSharpOption<string> Invoke(Tuple<string, FSharpList<InConn>> tupledArg)
      {
        string item = tupledArg.Item1;
        FSharpList<InConn> item2 = tupledArg.Item2;
        return FirstConnectionPortType(pou, netOrd, byId, portTypes, rawTy + "." + item, item2);
      }
    }

    /// <summary>
    /// Forwards a single int argument to Inner and returns its string unchanged. It is the last
    /// layer of the StringCurryAdapter chain.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringAdapter : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntToStringAdapter(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(int value)
      {
        return Inner.Invoke(value);
      }
    }

    [Serializable]
    internal sealed class StringToIntFuncAdapter : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal StringToIntFuncAdapter(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, string> Invoke(string text)
      {
        FSharpFunc<int, string> next = Inner.Invoke(text);
        return new IntToStringAdapter(next);
      }
    }

    /// <summary>
    /// Applying this to a string applies Inner to it and wraps the resulting function in a
    /// StringToIntFuncAdapter. Applying that result to the second string yields an
    /// IntToStringAdapter. The int then produces Inner's final string. Each layer only forwards, so
    /// the result equals a direct call of the wrapped string-string-int function with the same
    /// three arguments.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

      [DebuggerNonUserCode]
      internal StringCurryAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string text)
      {
        FSharpFunc<string, FSharpFunc<int, string>> next = Inner.Invoke(text);
        return new StringToIntFuncAdapter(next);
      }
    }

    [Serializable]
    internal sealed class IntToStringWrapper : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntToStringWrapper(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(int value)
      {
        return Inner.Invoke(value);
      }
    }

    [Serializable]
    internal sealed class StringToIntFuncWrapper : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal StringToIntFuncWrapper(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, string> Invoke(string text)
      {
        FSharpFunc<int, string> next = Inner.Invoke(text);
        return new IntToStringWrapper(next);
      }
    }

    /// <summary>
    /// Has the same layering as StringCurryAdapter, built from the Wrapper classes: string, then
    /// string, then int, each step forwarding to the next inner function.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

      [DebuggerNonUserCode]
      internal StringCurryWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string text)
      {
        FSharpFunc<string, FSharpFunc<int, string>> next = Inner.Invoke(text);
        return new StringToIntFuncWrapper(next);
      }
    }

    [Serializable]
    internal sealed class StringToStringWrapper : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringToStringWrapper(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string text)
      {
        return Inner.Invoke(text);
      }
    }

    /// <summary>
    /// Takes two strings in turn. The first application wraps Inner's partial result in a
    /// StringToStringWrapper, which then returns Inner's string for the second argument.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryStringWrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringCurryStringWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        FSharpFunc<string, string> next = Inner.Invoke(text);
        return new StringToStringWrapper(next);
      }
    }

    /// <summary>
    /// Maps one pouInstance element to an (instance name, program definition) option. A null result
    /// is F# None and is returned when typeName is missing or names no key in progDefs, using that
    /// dictionary's own key comparison. A missing, empty or whitespace-only name falls back to
    /// typeName. For example, name="" with typeName="Main" gives ("Main", progDefs["Main"]) when
    /// "Main" is present.
    /// </summary>
    [Serializable]
    internal sealed class ProgramInstanceMapper : FSharpFunc<XElement, FSharpOption<Tuple<string, ParsedPouDef>>>
    {
      public Dictionary<string, ParsedPouDef> progDefs;

      [DebuggerNonUserCode]
      internal ProgramInstanceMapper(Dictionary<string, ParsedPouDef> progDefs)
      {
        this.progDefs = progDefs;
      }

      public override FSharpOption<Tuple<string, ParsedPouDef>> Invoke(XElement pi)
      {
        XAttribute xAttribute = pi.Attribute("name");
        XAttribute xAttribute2 = pi.Attribute("typeName");
        if (xAttribute2 == null) return null;
        string value = xAttribute2.Value;
        string text = ((xAttribute == null || String.IsNullOrWhiteSpace(xAttribute.Value)) ? value : xAttribute.Value);
        if (progDefs.ContainsKey(value)) return FSharpOption<Tuple<string, ParsedPouDef>>.Some(new Tuple<string, ParsedPouDef>(text, progDefs[value]));
        return null;
      }
    }

    /// <summary>
    /// Elements, not Descendants, is used, so only direct pouInstance children of the given element
    /// in namespace ns are returned. Nested ones at deeper levels are not included.
    /// </summary>
    [Serializable]
    internal sealed class PouInstanceSelector : FSharpFunc<XElement, IEnumerable<XElement>>
    {
      public XNamespace ns;

      [DebuggerNonUserCode]
      internal PouInstanceSelector(XNamespace ns)
      {
        this.ns = ns;
      }

      public override IEnumerable<XElement> Invoke(XElement t)
      {
        return t.Elements(ns + "pouInstance");
      }
    }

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

      public override string Invoke(int value)
      {
        return Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Applies Inner to the string and wraps the resulting int-to-string function in an
    /// IntToStringForwarder, so the second argument is forwarded the same way.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntFuncForwarder : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal StringToIntFuncForwarder(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, string> Invoke(string text)
      {
        FSharpFunc<int, string> next = Inner.Invoke(text);
        return new IntToStringForwarder(next);
      }
    }

    [Serializable]
    internal sealed class StringToStringForwarder : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringToStringForwarder(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string text)
      {
        return Inner.Invoke(text);
      }
    }

    /// <summary>
    /// Applies Inner to the first string and returns a StringToStringForwarder, which forwards the
    /// second string and returns Inner's final result.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryStringForwarder : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringCurryStringForwarder(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text)
      {
        FSharpFunc<string, string> next = Inner.Invoke(text);
        return new StringToStringForwarder(next);
      }
    }

    /// <summary>
    /// Takes the (name, connections) half of a keyed pin pair built by IndexedPairClosure or
    /// InputSpecParserAlt, so the pin can be recovered after sorting by key.
    /// </summary>
    [Serializable]
    internal sealed class SecondItemSelector : FSharpFunc<Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>>, Tuple<string, FSharpList<InConn>>>
    {
      [DebuggerNonUserCode]
      internal SecondItemSelector()
      {
      }

      public override Tuple<string, FSharpList<InConn>> Invoke(Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>> tupledArg)
      {
        return tupledArg.Item2;
      }

      internal static readonly SecondItemSelector Default = new SecondItemSelector();
    }

    /// <summary>
    /// Takes the (group, number, declOrd) key half of a keyed pin pair for use in ordering.
    /// </summary>
    [Serializable]
    internal sealed class FirstItemSelector : FSharpFunc<Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>>, Tuple<int, int, int>>
    {
      [DebuggerNonUserCode]
      internal FirstItemSelector()
      {
      }

      public override Tuple<int, int, int> Invoke(Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>> tupledArg)
      {
        return tupledArg.Item1;
      }

      internal static readonly FirstItemSelector Default = new FirstItemSelector();
    }

    /// <summary>
    /// Classifies pins exactly as IndexedPairClosure does. For example, "IN2" at declaration
    /// position 5 gives (0, 2, 5), while "ENO" at position 5 gives (1, 5, 5).
    /// </summary>
    [Serializable]
    internal sealed class InputSpecParserAlt : OptimizedClosures.FSharpFunc<int, Tuple<string, FSharpList<InConn>>, Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>>>
    {
      [DebuggerNonUserCode]
      internal InputSpecParserAlt()
      {
      }

      public override Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>> Invoke(int declOrd, Tuple<string, FSharpList<InConn>> tupledArg)
      {
        string name = tupledArg.Item1;
        FSharpList<InConn> conns = tupledArg.Item2;
        string text = name.Trim().ToUpperInvariant();
        int item;
        int item2;
        int item3;
        if (string.Equals(text, "IN"))
        {
          item = 0;
          item2 = 0;
          item3 = declOrd;
        }
        else if (text.StartsWith("IN", StringComparison.Ordinal))
        {
          int result;
          if (int.TryParse(text.Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
          {
            item = 0;
            item2 = result;
            item3 = declOrd;
          }
          else
          {
            item = 1;
            item2 = declOrd;
            item3 = declOrd;
          }
        }
        else
        {
          item = 1;
          item2 = declOrd;
          item3 = declOrd;
        }
        return new Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>>(new Tuple<int, int, int>(item, item2, item3), new Tuple<string, FSharpList<InConn>>(name, conns));
      }

      internal static readonly InputSpecParserAlt Default = new InputSpecParserAlt();
    }

    /// <summary>
    /// Keeps every pin except one named EN, matched case-insensitively so "en" and "En" are also
    /// dropped. The name is not trimmed, so " EN" is kept. The connection list plays no part in the
    /// test.
    /// </summary>
    [Serializable]
    internal sealed class EnFlagFilter : FSharpFunc<Tuple<string, FSharpList<InConn>>, bool>
    {
      [DebuggerNonUserCode]
      internal EnFlagFilter()
      {
      }

      public override bool Invoke(Tuple<string, FSharpList<InConn>> tupledArg)
      {
        string name = tupledArg.Item1;
        FSharpList<InConn> item = tupledArg.Item2;
        return !name.Equals("EN", StringComparison.OrdinalIgnoreCase);
      }

      internal static readonly EnFlagFilter Default = new EnFlagFilter();
    }

    /// <summary>
    /// Accepts only a BooleanValue holding true. A boolean false and every other tag, such as a
    /// numeric value, give false, with no conversion attempted.
    /// </summary>
    [Serializable]
    internal sealed class TrueBooleanPredicate : FSharpFunc<ScalarValue, bool>
    {
      [DebuggerNonUserCode]
      internal TrueBooleanPredicate()
      {
      }

      public override bool Invoke(ScalarValue _arg1)
      {
        if (_arg1.Tag == ScalarValue.Tags.BooleanValue)
        {
          bool item = ((ScalarValue.BooleanValue)_arg1).Item;
          if (item) return true;
        }
        return false;
      }

      internal static readonly TrueBooleanPredicate Default = new TrueBooleanPredicate();
    }

    /// <summary>
    /// Makes the same test as TrueBooleanPredicate: true only for a BooleanValue carrying true.
    /// </summary>
    [Serializable]
    internal sealed class TrueBooleanPredicateAlt : FSharpFunc<ScalarValue, bool>
    {
      [DebuggerNonUserCode]
      internal TrueBooleanPredicateAlt()
      {
      }

      public override bool Invoke(ScalarValue _arg2)
      {
        if (_arg2.Tag == ScalarValue.Tags.BooleanValue)
        {
          bool item = ((ScalarValue.BooleanValue)_arg2).Item;
          if (item) return true;
        }
        return false;
      }

      internal static readonly TrueBooleanPredicateAlt Default = new TrueBooleanPredicateAlt();
    }

    /// <summary>
    /// Tests only the key, ignoring the value. The test is an ordinal, case-sensitive prefix match,
    /// so "PLC_BRANCH_1" matches but "plc_branch_1" does not.
    /// </summary>
    [Serializable]
    internal sealed class BranchKeyPredicate : OptimizedClosures.FSharpFunc<string, ScalarValue, bool>
    {
      [DebuggerNonUserCode]
      internal BranchKeyPredicate()
      {
      }

      public override bool Invoke(string k, ScalarValue _arg1)
      {
        return k.StartsWith("PLC_BRANCH_", StringComparison.Ordinal);
      }

      internal static readonly BranchKeyPredicate Default = new BranchKeyPredicate();
    }

    /// <summary>
    /// This is the exact complement of BranchKeyPredicate for the same key. Used together on one
    /// map, they place every entry in exactly one of the two groups.
    /// </summary>
    [Serializable]
    internal sealed class NonBranchKeyPredicate : OptimizedClosures.FSharpFunc<string, ScalarValue, bool>
    {
      [DebuggerNonUserCode]
      internal NonBranchKeyPredicate()
      {
      }

      public override bool Invoke(string k, ScalarValue _arg2)
      {
        return !k.StartsWith("PLC_BRANCH_", StringComparison.Ordinal);
      }

      internal static readonly NonBranchKeyPredicate Default = new NonBranchKeyPredicate();
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of the captured text with SHA-256 and prefixes the result with
    /// "sha256:". The output is always "sha256:" followed by 64 hex characters. Convert.ToHexString
    /// returns uppercase, so ToLowerInvariant produces the lowercase form. The same text always
    /// yields the same string.
    /// </summary>
    [Serializable]
    internal sealed class XmlHashProvider : FSharpFunc<Unit, string>
    {
      public string xmlText;

      [DebuggerNonUserCode]
      internal XmlHashProvider(string xmlText)
      {
        this.xmlText = xmlText;
      }

      public override string Invoke(Unit unitVar)
      {
        return "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(xmlText))).ToLowerInvariant();
      }
    }

    /// <summary>
    /// Forwards one string argument to Inner and returns its result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringForwarder(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string text)
      {
        return Inner.Invoke(text);
      }
    }

    [Serializable]
    internal sealed partial class CurriedStringFunction : FSharpFunc<string, FSharpFunc<string, string>>
    {
      /// <summary>
      /// Holds the two-argument curried string function this object wraps.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal CurriedStringFunction(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
    }
  }
}
