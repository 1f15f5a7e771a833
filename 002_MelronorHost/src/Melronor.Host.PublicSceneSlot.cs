/*
 * Defines supporting types for host state: an exception whose identity is its JSON execution
 * payload, a write-only stream that only counts bytes, and a three-case slot result with a slot
 * holder that keeps that result beside a handed-over flag. The remaining types are small function
 * objects deriving from FSharpFunc, so they can be passed straight to F# collection and string
 * functions. They match IrWork items by id or qualified name, compare strings ordinally, and blank
 * text outside quoted regex matches. They also escape JSON Pointer segments, build
 * externalStimulus paths, check hex characters and compare digest fields of two JSON objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using PrintfFormat = Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Host.HostStateModule.PublicExecutionRejected, string>, Microsoft.FSharp.Core.Unit, string, string>;
using PrintfFormat1 = Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Host.HostStateModule.PublicSlotResult, string>, Microsoft.FSharp.Core.Unit, string, string, string>;
using PrintfFormat2 = Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Melronor.Host.HostStateModule.PublicSlotResult, string>, Microsoft.FSharp.Core.Unit, string, string>;

namespace Melronor.Host {
  public static partial class HostStateModule
  {
    internal partial class PublicExecutionRejected : Exception, IStructuralEquatable
    {
      /// <summary>
      /// Exposes ExecutionPayload as the exception's one structural field; hashing and both Equals
      /// overloads look only at this value, never at message or stack trace.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      internal JsonObject Data0 => ExecutionPayload;

      /// <summary>
      /// Rendered with the F# structured printer ("%+A"), so the text shows the payload rather than
      /// a fixed string.
      /// </summary>
      public override string Message
      {
        get
        {
          PrintfFormat printfFormat = new PrintfFormat("%+A");
          return ExtraTopLevelOperators.PrintFormatToString(printfFormat).Invoke(this);
        }
      }

      /// <summary>
      /// The running value starts at 0, so the shifts add nothing and the result is -1640531527
      /// plus the payload hash; a payload hash of 5 gives -1640531522.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if ((object)this != null)
        {
          int a = 0;
          a = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Data0) + ((a << 6) + (a >> 2)));
          return a;
        }
        return 0;
      }

      public override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Two null references are equal, any other Exception type is unequal, and two rejections are
      /// equal when the supplied comparer finds their payloads equal.
      /// </summary>
      internal bool Equals(Exception obj, IEqualityComparer comp)
      {
        if ((object)this != null)
        {
          if ((object)obj != null)
          {
            if ((object)obj is PublicExecutionRejected)
            {
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, Data0, ((PublicExecutionRejected)(object)obj).Data0);
            }
            return false;
          }
          return false;
        }
        return (object)obj == null;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (obj is Exception obj2)
        {
          return Equals(obj2, comp);
        }
        return false;
      }

      /// <summary>
      /// Same shape as the comparer overload, but payloads are compared with F#'s
      /// equivalence-relation equality instead of a caller-supplied comparer.
      /// </summary>
      internal bool Equals(Exception obj)
      {
        if ((object)this != null)
        {
          if ((object)obj != null)
          {
            if ((object)obj is PublicExecutionRejected)
            {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Data0, ((PublicExecutionRejected)(object)obj).Data0);
            }
            return false;
          }
          return false;
        }
        return (object)obj == null;
      }

      /// <summary>
      /// Non-Exception objects are never equal, so comparing against a string or a bare JsonObject
      /// returns false rather than comparing payloads.
      /// </summary>
      public override bool Equals(object obj)
      {
        if (obj is Exception obj2)
        {
          return Equals(obj2);
        }
        return false;
      }
    }
    /// <summary>
    /// A sink stream that keeps no data: every write only advances a counter, so serializing into
    /// it measures an output's size without buffering it.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    internal class ByteCountingStream : Stream
    {
      /// <summary>
      /// Sum of all lengths passed to Write; it also serves as Length and Position.
      /// </summary>
      internal long totalBytes;

      public override void Write(ReadOnlySpan<byte> buffer)
      {
        totalBytes += buffer.Length;
      }

      public override void Write(byte[] buffer, int offset, int count)
      {
        // Adds count without touching buffer or offset, so writing 3 bytes and then 5 leaves
        // totalBytes at 8.
        totalBytes += count;
      }

      public override bool CanRead => false;
      public override bool CanSeek => false;
      public override bool CanWrite => true;
      public override long Length => totalBytes;
      /// <summary>
      /// Position can be read to get the byte count, but any attempt to move it throws because the
      /// stream has no backing storage.
      /// </summary>
      public override long Position { get => totalBytes; set => throw new NotSupportedException(); }
      public override void Flush() { }
      public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
      public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
      public override void SetLength(long value) => throw new NotSupportedException();
    }
    /// <summary>
    /// A three-case result with no case data, ordered by tag: SlotAdmitted (0), SlotBusyPeer (1),
    /// SlotBusyTotal (2).
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class PublicSlotResult : IEquatable<PublicSlotResult>, IStructuralEquatable, IComparable<PublicSlotResult>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Case number; equality, ordering and hashing all use this value alone.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;

      /// <summary>
      /// Each case has one shared instance, and the static properties below hand it out instead of
      /// building new objects.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly PublicSlotResult _unique_SlotAdmitted = new PublicSlotResult(0);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly PublicSlotResult _unique_SlotBusyPeer = new PublicSlotResult(1);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly PublicSlotResult _unique_SlotBusyTotal = new PublicSlotResult(2);

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PublicSlotResult))]
      [DebuggerNonUserCode]
      internal PublicSlotResult(int _tag)
      {
        this._tag = _tag;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static PublicSlotResult SlotAdmitted
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        get
        {
          return _unique_SlotAdmitted;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsSlotAdmitted
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 0;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static PublicSlotResult SlotBusyPeer
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        get
        {
          return _unique_SlotBusyPeer;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsSlotBusyPeer
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 1;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static PublicSlotResult SlotBusyTotal
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        get
        {
          return _unique_SlotBusyTotal;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsSlotBusyTotal
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 2;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int Tag
      {
        [DebuggerNonUserCode]
        get
        {
          return _tag;
        }
      }

      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        // The "%+0.8A" form gives the debugger display the F# structured text for the case.
        PrintfFormat1 printfFormat = new PrintfFormat1("%+0.8A");
        return ExtraTopLevelOperators.PrintFormatToString(printfFormat).Invoke(this);
      }

      public override string ToString()
      {
        PrintfFormat2 printfFormat = new PrintfFormat2("%+A");
        return ExtraTopLevelOperators.PrintFormatToString(printfFormat).Invoke(this);
      }

      /// <summary>
      /// Orders by tag difference, so SlotBusyTotal compared with SlotAdmitted returns 2 and the
      /// reverse returns -2; null sorts before any case.
      /// </summary>
      public int CompareTo(PublicSlotResult obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int a = _tag;
            int b = obj._tag;
            if (a == b)
            {
              return 0;
            }
            return a - b;
          }
          return 1;
        }
        if (obj != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Casts first, so passing an object of another type throws InvalidCastException instead of
      /// returning an ordering; a null argument compares as greater, returning 1.
      /// </summary>
      public int CompareTo(object obj)
      {
        return CompareTo((PublicSlotResult)obj);
      }

      /// <summary>
      /// The comparer is ignored, because cases carry no data and the tag alone decides the order.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        PublicSlotResult publicSlotResult = (PublicSlotResult)obj;
        if (this != null)
        {
          if ((PublicSlotResult)obj != null)
          {
            int a = _tag;
            int b = publicSlotResult._tag;
            if (a == b)
            {
              return 0;
            }
            return a - b;
          }
          return 1;
        }
        if ((PublicSlotResult)obj != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// The hash is the tag itself, giving 0, 1 or 2.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          return _tag;
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Equality is by tag and not by reference, so an instance made with new PublicSlotResult(1)
      /// still equals SlotBusyPeer.
      /// </summary>
      internal bool Equals(PublicSlotResult obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int a = _tag;
            int b = obj._tag;
            return a == b;
          }
          return false;
        }
        return obj == null;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (obj is PublicSlotResult obj2)
        {
          return Equals(obj2, comp);
        }
        return false;
      }

      public bool Equals(PublicSlotResult obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int a = _tag;
            int b = obj._tag;
            return a == b;
          }
          return false;
        }
        return obj == null;
      }

      public sealed override bool Equals(object obj)
      {
        if (obj is PublicSlotResult obj2)
        {
          return Equals(obj2);
        }
        return false;
      }
    }
    /// <summary>
    /// Holds one slot's current result with a flag saying whether it has been handed over.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    internal class PublicSceneSlot
    {
      /// <summary>
      /// Starts as null, because nothing here assigns it; State only reads it, so it is changed by
      /// writing this field directly.
      /// </summary>
      internal PublicSlotResult stateValue;

      /// <summary>
      /// Starts as false; HandedOver is the read-write view of it.
      /// </summary>
      internal bool handedOver;

      internal PublicSlotResult State
      {
        [DebuggerNonUserCode]
        get
        {
          return stateValue;
        }
      }

      internal bool HandedOver
      {
        [DebuggerNonUserCode]
        get
        {
          return handedOver;
        }
        [DebuggerNonUserCode]
        set
        {
          handedOver = value;
        }
      }
    }
    /// <summary>
    /// Character map that keeps '\n' and turns every other character, including '\r' and tabs, into
    /// a space.
    /// </summary>
    [Serializable]
    internal sealed class NewlineKeeper : FSharpFunc<char, char>
    {
      internal static readonly NewlineKeeper Instance = new NewlineKeeper();

      [DebuggerNonUserCode]
      internal NewlineKeeper()
      {
      }

      public override char Invoke(char c)
      {
        if (c == '\n')
        {
          return '\n';
        }
        return ' ';
      }
    }
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class MatchValueRewriter
    {
      /// <summary>
      /// A match starting with a double quote is returned as it is. Any other match is blanked by
      /// NewlineKeeper, which keeps its length and its line breaks. Positions and line numbers in
      /// the surrounding text therefore stay put; "x\ny" becomes " \n ".
      /// </summary>
      internal static string Invoke(Match m)
      {
        if (m.Value.StartsWith("\"", StringComparison.Ordinal))
        {
          return m.Value;
        }
        return Microsoft.FSharp.Core.StringModule.Map(HostStateModule.NewlineKeeper.Instance, m.Value);
      }
    }
    [Serializable]
    internal sealed class JsonPointerEscaper : FSharpFunc<string, string>
    {
      internal static readonly JsonPointerEscaper Instance = new JsonPointerEscaper();

      [DebuggerNonUserCode]
      internal JsonPointerEscaper()
      {
      }

      /// <summary>
      /// Builds one JSON Pointer (RFC 6901) segment. '~' must be escaped before '/', or the "~1"
      /// made from '/' would turn into "~01"; "a/b~c" gives "/a~1b~0c".
      /// </summary>
      public override string Invoke(string segment)
      {
        return "/" + segment.Replace("~", "~0").Replace("/", "~1");
      }
    }
    [Serializable]
    internal sealed class MissingStimulusFilter : FSharpFunc<KeyValuePair<string, JsonNode>, bool>
    {
      internal static readonly MissingStimulusFilter Instance = new MissingStimulusFilter();

      [DebuggerNonUserCode]
      internal MissingStimulusFilter()
      {
      }

      /// <summary>
      /// Keeps an entry only when stimulusScanOf returns null for its key; the entry's JSON value
      /// is never read.
      /// </summary>
      public override bool Invoke(KeyValuePair<string, JsonNode> kv)
      {
        if (stimulusScanOf(kv.Key) == null)
        {
          return true;
        }
        return false;
      }
    }
    [Serializable]
    internal sealed class WorkIdMatcher : FSharpFunc<IrWork, bool>
    {
      public string given;

      [DebuggerNonUserCode]
      internal WorkIdMatcher(string given)
      {
        this.given = given;
      }

      /// <summary>
      /// Matches an exact Id, or a QualifiedId ending in "." plus the given name. With given "run",
      /// Id "run" and QualifiedId "A.B.run" both match, but "A.Brun" does not, because the dot must
      /// come right before the name.
      /// </summary>
      public override bool Invoke(IrWork w)
      {
        if (!string.Equals(w.Id, given))
        {
          // The suffix test uses InvariantCulture rules, not ordinal ones, while the exact Id test
          // above is ordinal.
          return w.QualifiedId.EndsWith("." + given, StringComparison.InvariantCulture);
        }
        return true;
      }
    }
    [Serializable]
    internal sealed class OrdinalStringComparer : OptimizedClosures.FSharpFunc<string, string, int>
    {
      internal static readonly OrdinalStringComparer Instance = new OrdinalStringComparer();

      [DebuggerNonUserCode]
      internal OrdinalStringComparer()
      {
      }

      /// <summary>
      /// Ordinal comparison of UTF-16 code units, so the order does not depend on the current
      /// culture and "Z" sorts before "a".
      /// </summary>
      public override int Invoke(string a, string b)
      {
        return string.CompareOrdinal(a, b);
      }
    }
    [Serializable]
    internal sealed class WorkIdSelector : FSharpFunc<IrWork, string>
    {
      internal static readonly WorkIdSelector Instance = new WorkIdSelector();

      [DebuggerNonUserCode]
      internal WorkIdSelector()
      {
      }

      /// <summary>
      /// Projects a work item to its short Id, not its QualifiedId.
      /// </summary>
      public override string Invoke(IrWork w)
      {
        return w.Id;
      }
    }
    [Serializable]
    internal sealed class WorkSuffixMatcher : FSharpFunc<IrWork, bool>
    {
      public string given;

      public string suffix;

      [DebuggerNonUserCode]
      internal WorkSuffixMatcher(string given, string suffix)
      {
        this.given = given;
        this.suffix = suffix;
      }

      /// <summary>
      /// True when the Id ends with suffix, the QualifiedId equals given exactly, or the
      /// QualifiedId ends with suffix; suffix comes from the caller as it stands.
      /// </summary>
      public override bool Invoke(IrWork w)
      {
        if (w.Id.EndsWith(suffix, StringComparison.InvariantCulture) || string.Equals(w.QualifiedId, given))
        {
          return true;
        }
        return w.QualifiedId.EndsWith(suffix, StringComparison.InvariantCulture);
      }
    }
    [Serializable]
    internal sealed class OrdinalKeyComparer : OptimizedClosures.FSharpFunc<string, string, int>
    {
      internal static readonly OrdinalKeyComparer Instance = new OrdinalKeyComparer();

      [DebuggerNonUserCode]
      internal OrdinalKeyComparer()
      {
      }

      /// <summary>
      /// Same ordinal rule as OrdinalStringComparer: culture-independent and by code unit.
      /// </summary>
      public override int Invoke(string a, string b)
      {
        return string.CompareOrdinal(a, b);
      }
    }
    [Serializable]
    internal sealed class WorkIdKeySelector : FSharpFunc<IrWork, string>
    {
      internal static readonly WorkIdKeySelector Instance = new WorkIdKeySelector();

      [DebuggerNonUserCode]
      internal WorkIdKeySelector()
      {
      }

      public override string Invoke(IrWork w)
      {
        return w.Id;
      }
    }
    [Serializable]
    internal sealed class NodeWithPathPresent : FSharpFunc<Tuple<FSharpList<string>, JsonNode>, bool>
    {
      internal static readonly NodeWithPathPresent Instance = new NodeWithPathPresent();

      [DebuggerNonUserCode]
      internal NodeWithPathPresent()
      {
      }

      /// <summary>
      /// Drops path/node pairs whose node is null, which is how System.Text.Json represents a JSON
      /// null inside an array.
      /// </summary>
      public override bool Invoke(Tuple<FSharpList<string>, JsonNode> tupledArg)
      {
        if (tupledArg.Item2 == null)
        {
          return false;
        }
        return true;
      }
    }
    [Serializable]
    internal sealed class ExternalStimulusPathBuilder : OptimizedClosures.FSharpFunc<int, JsonNode, Tuple<FSharpList<string>, JsonNode>>
    {
      public KeyValuePair<string, JsonNode> entry;

      [DebuggerNonUserCode]
      internal ExternalStimulusPathBuilder(KeyValuePair<string, JsonNode> entry)
      {
        this.entry = entry;
      }

      /// <summary>
      /// Pairs an array element with the path ["externalStimulus"; key; index], with the index
      /// written with invariant digits. Key "k" and index 2 give ["externalStimulus"; "k"; "2"].
      /// </summary>
      public override Tuple<FSharpList<string>, JsonNode> Invoke(int index, JsonNode id)
      {
        return new Tuple<FSharpList<string>, JsonNode>(FSharpList<string>.Cons("externalStimulus", FSharpList<string>.Cons(entry.Key, FSharpList<string>.Cons(index.ToString(null, CultureInfo.InvariantCulture), FSharpList<string>.Empty))), id);
      }
    }
    [Serializable]
    internal sealed class PartialStringFunc : FSharpFunc<string, string>
    {
      /// <summary>
      /// The function that already holds the first argument; Invoke only forwards the second
      /// argument to it.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunc;

      [DebuggerNonUserCode]
      internal PartialStringFunc(FSharpFunc<string, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(string arg)
      {
        return innerFunc.Invoke(arg);
      }
    }
    [Serializable]
    internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> outerFunc;

      [DebuggerNonUserCode]
      internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
      {
        this.outerFunc = outerFunc;
      }

      /// <summary>
      /// Applies the first argument right away and wraps the returned function, so calling the
      /// result with b gives outerFunc(a)(b).
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> innerFunc = outerFunc.Invoke(arg);
        return new PartialStringFunc(innerFunc);
      }
    }
    [Serializable]
    internal sealed class JsonStringNodeFactory : FSharpFunc<string, JsonNode>
    {
      internal static readonly JsonStringNodeFactory Instance = new JsonStringNodeFactory();

      [DebuggerNonUserCode]
      internal JsonStringNodeFactory()
      {
      }

      /// <summary>
      /// Wraps the id as a JSON string value with default node options.
      /// </summary>
      public override JsonNode Invoke(string id)
      {
        string value = id;
        JsonNodeOptions? nodeOptions = null;
        return JsonValue.Create(value, nodeOptions);
      }
    }
    [Serializable]
    internal sealed class JsonValueNodeFactory : FSharpFunc<string, JsonNode>
    {
      internal static readonly JsonValueNodeFactory Instance = new JsonValueNodeFactory();

      [DebuggerNonUserCode]
      internal JsonValueNodeFactory()
      {
      }

      /// <summary>
      /// Identical to JsonStringNodeFactory: the id becomes a JSON string value with default
      /// options.
      /// </summary>
      public override JsonNode Invoke(string id)
      {
        string value = id;
        JsonNodeOptions? nodeOptions = null;
        return JsonValue.Create(value, nodeOptions);
      }
    }
    [Serializable]
    internal sealed class WorkIdNameSelector : FSharpFunc<IrWork, string>
    {
      internal static readonly WorkIdNameSelector Instance = new WorkIdNameSelector();

      [DebuggerNonUserCode]
      internal WorkIdNameSelector()
      {
      }

      /// <summary>
      /// Projects a work item to its short Id.
      /// </summary>
      public override string Invoke(IrWork w)
      {
        return w.Id;
      }
    }
    [Serializable]
    internal sealed class WorkIdSetFilter : OptimizedClosures.FSharpFunc<string, int, bool>
    {
      public FSharpSet<string> workIds;

      [DebuggerNonUserCode]
      internal WorkIdSetFilter(FSharpSet<string> workIds)
      {
        this.workIds = workIds;
      }

      /// <summary>
      /// The count is ignored; an entry passes only when its key is in workIds, which is an ordered
      /// F# set lookup.
      /// </summary>
      public override bool Invoke(string key, int count)
      {
        return workIds.Contains(key);
      }
    }
    [Serializable]
    internal sealed class JsonKeyNodeFactory : FSharpFunc<string, JsonNode>
    {
      internal static readonly JsonKeyNodeFactory Instance = new JsonKeyNodeFactory();

      [DebuggerNonUserCode]
      internal JsonKeyNodeFactory()
      {
      }

      /// <summary>
      /// Turns a key into a JSON string value with default node options.
      /// </summary>
      public override JsonNode Invoke(string key)
      {
        JsonNodeOptions? nodeOptions = null;
        return JsonValue.Create(key, nodeOptions);
      }
    }
    [Serializable]
    internal sealed class HexCharChecker : FSharpFunc<char, bool>
    {
      internal static readonly HexCharChecker Instance = new HexCharChecker();

      [DebuggerNonUserCode]
      internal HexCharChecker()
      {
      }

      /// <summary>
      /// Only lowercase hex passes: 'A' to 'F' fall below 'a' and fail, so 'F' is rejected and 'g'
      /// fails the &lt;= 'f' test.
      /// </summary>
      public override bool Invoke(char c)
      {
        if (c >= '0' && c <= '9')
        {
          return true;
        }
        if (c >= 'a')
        {
          return c <= 'f';
        }
        return false;
      }
    }
    [Serializable]
    internal sealed class HexCharCheckerAlt : FSharpFunc<char, bool>
    {
      internal static readonly HexCharCheckerAlt Instance = new HexCharCheckerAlt();

      [DebuggerNonUserCode]
      internal HexCharCheckerAlt()
      {
      }

      /// <summary>
      /// Same rule as HexCharChecker: digits and lowercase 'a' to 'f' only.
      /// </summary>
      public override bool Invoke(char c)
      {
        if (c >= '0' && c <= '9')
        {
          return true;
        }
        if (c >= 'a')
        {
          return c <= 'f';
        }
        return false;
      }
    }
    /// <summary>
    /// Checks one digest field at a time against two JSON objects captured when the function is
    /// created.
    /// </summary>
    [Serializable]
    internal sealed class DigestFieldCheck : FSharpFunc<string, bool>
    {
      public JsonObject verified;

      public JsonObject semantic;

      [DebuggerNonUserCode]
      internal DigestFieldCheck(JsonObject verified, JsonObject semantic)
      {
        this.verified = verified;
        this.semantic = semantic;
      }

      /// <summary>
      /// True when both objects hold the same string under key, compared ordinally;
      /// GetValue&lt;string&gt; throws if either value is not a JSON string.
      /// </summary>
      public override bool Invoke(string key)
      {
        return string.Equals(semantic[key].GetValue<string>(), verified[key].GetValue<string>());
      }
    }
  }
}
