/*
 * Defines the segments of a location inside a JSON document, the record for one finding made while
 * checking JSON, and small F# function objects that the checks pass around. A segment is either an
 * object key or an array index, and PathSegmentFormatter turns each one into an escaped pointer
 * piece such as "/name" or "/3". Each SchemaIssue carries a code, a segment list, a sequence
 * number and a message text. Its ordering and equality work on those four fields, so sorting
 * issues groups them by code first. The remaining closures wrap jsonEquals, isIntegral and
 * serialize from HostIntake into predicates, comparers and mappers, and the stateless ones share a
 * static Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Host
{
  public static partial class HostIntake
  {
    public abstract partial class PathSeg : IEquatable<PathSeg>, System.Collections.IStructuralEquatable, IComparable<PathSeg>, IComparable, System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Two segments are equal only when they have the same case and payload. Keys compare with
      /// string.Equals, which is ordinal and case-sensitive, and indexes compare by integer value.
      /// The comparer argument is never consulted, so this overload agrees with plain Equals, and a
      /// null argument gives false.
      /// </summary>
      public bool Equals(HostIntake.PathSeg obj, System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            var tag1 = this.Tag;
            var tag2 = obj.Tag;
            if (tag1 == tag2)
            {
              // The tags already matched, so when this is a Key the other segment is one too and
              // neither cast below can fail. Otherwise both must be Index.
              if (this is HostIntake.PathSeg.Key)
              {
                var _this = (HostIntake.PathSeg.Key)this;
                var _obj = (HostIntake.PathSeg.Key)obj;
                return string.Equals(_this.item, _obj.item);
              }
              var _this2 = (HostIntake.PathSeg.Index)this;
              var _obj2 = (HostIntake.PathSeg.Index)obj;
              return _this2.item == _obj2.item;
            }
            else
              return false;
          }
          return false;
        }
        return obj == null;
      }

      [DebuggerHidden]
      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      {
        // Any object that is not a PathSeg, including null, yields false instead of throwing.
        var that = obj as HostIntake.PathSeg;
        if (that != null)
          return this.Equals(that, comp);
        return false;
      }

      /// <summary>
      /// Follows the same rules as the comparer overload above. Key("1") and Index(1) are never
      /// equal because their tags differ.
      /// </summary>
      public bool Equals(HostIntake.PathSeg obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            var tag1 = this.Tag;
            var tag2 = obj.Tag;
            if (tag1 == tag2)
            {
              if (this is HostIntake.PathSeg.Key)
              {
                var _this = (HostIntake.PathSeg.Key)this;
                var _obj = (HostIntake.PathSeg.Key)obj;
                return string.Equals(_this.item, _obj.item);
              }
              var _this2 = (HostIntake.PathSeg.Index)this;
              var _obj2 = (HostIntake.PathSeg.Index)obj;
              return _this2.item == _obj2.item;
            }
            else
              return false;
          }
          return false;
        }
        return obj == null;
      }

      [DebuggerHidden]
      public sealed override bool Equals(object obj)
      {
        var that = obj as HostIntake.PathSeg;
        if (that != null)
          return this.Equals(that);
        return false;
      }

      /// <summary>
      /// Object-property segment. It holds the raw property name, and escaping happens only when
      /// PathSegmentFormatter renders it.
      /// </summary>
      [Serializable]
      [DebuggerTypeProxy(typeof(HostIntake.PathSeg.KeyDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class Key : HostIntake.PathSeg
      {
        /// <summary>
        /// The stored name may contain '/' or '~', and both stay unescaped here.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string item;
        /// <summary>
        /// The constructor is internal, so segments are built only inside this assembly. The name
        /// is stored without a null check.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostIntake.PathSeg))]
        [DebuggerNonUserCode]
        internal Key(string item)
        {
          this.item = item;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public string Item
        {
          [DebuggerNonUserCode]
          get
          {
            return this.item;
          }
        }
      }

      /// <summary>
      /// Array-position segment. The int is stored unchecked, so a negative value is kept and is
      /// later formatted with its minus sign.
      /// </summary>
      [Serializable]
      [DebuggerTypeProxy(typeof(HostIntake.PathSeg.IndexDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class Index : HostIntake.PathSeg
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int item;
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostIntake.PathSeg))]
        [DebuggerNonUserCode]
        internal Index(int item)
        {
          this.item = item;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public int Item
        {
          [DebuggerNonUserCode]
          get
          {
            return this.item;
          }
        }
      }

      /// <summary>
      /// The debugger shows this view in place of a Key, exposing the name through Item while the
      /// backing field stays hidden.
      /// </summary>
      internal class KeyDebugView
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal HostIntake.PathSeg.Key _obj;
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostIntake.PathSeg))]
        [DebuggerNonUserCode]
        public KeyDebugView(HostIntake.PathSeg.Key obj)
        {
          this._obj = obj;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public string Item
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj.item;
          }
        }
      }

      /// <summary>
      /// The debugger shows this view in place of an Index, exposing the position through Item.
      /// </summary>
      internal class IndexDebugView
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal HostIntake.PathSeg.Index _obj;
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostIntake.PathSeg))]
        [DebuggerNonUserCode]
        public IndexDebugView(HostIntake.PathSeg.Index obj)
        {
          this._obj = obj;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public int Item
        {
          [DebuggerNonUserCode]
          get
          {
            return this._obj.item;
          }
        }
      }
    }

    /// <summary>
    /// Maps one segment to a pointer piece with a leading slash. It holds no state, so the shared
    /// Instance can be reused everywhere.
    /// </summary>
    [Serializable]
    internal sealed class PathSegmentFormatter : FSharpFunc<HostIntake.PathSeg, string>
    {
      [DebuggerNonUserCode]
      internal PathSegmentFormatter()
      {
      }

      public override string Invoke(HostIntake.PathSeg _arg1)
      {
        HostIntake.PathSeg.Key key;
        string str;
        // Anything that is not an Index is treated as a Key. A null segment fails the is-test and
        // then throws on the Key field access.
        if (!(_arg1 is HostIntake.PathSeg.Index))
        {
          key = (HostIntake.PathSeg.Key)_arg1;
          str = key.item;
          // '~' is replaced before '/' so the '~' that "~1" introduces is not escaped again. For
          // example, "a/b~c" becomes "a/b~0c", then "a~1b~0c", and the result is "/a~1b~0c". With
          // the order reversed, "a/b" would end up as "a~01b".
          return "/" + str.Replace("~", "~0").Replace("/", "~1");
        }
        HostIntake.PathSeg.Index index = (HostIntake.PathSeg.Index)_arg1;
        int num = index.item;
        // The invariant culture keeps the digits and minus sign independent of the current
        // culture, so index 12 gives "/12" and -1 gives "/-1".
        return "/" + num.ToString((string)null, CultureInfo.InvariantCulture);
      }

      internal static readonly HostIntake.PathSegmentFormatter Instance = new HostIntake.PathSegmentFormatter();
    }

    /// <summary>
    /// Record for one finding: a code, the path to the node as an F# list of segments, a sequence
    /// number and a message. The constructor assigns the backing fields, and the properties only
    /// read them.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    [Serializable]
    internal sealed class SchemaIssue : IEquatable<HostIntake.SchemaIssue>, System.Collections.IStructuralEquatable, IComparable<HostIntake.SchemaIssue>, IComparable, System.Collections.IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string issueCodeValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<HostIntake.PathSeg> issuePathValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int seqValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string textValue;

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal string IssueCode
      {
        [DebuggerNonUserCode]
        get
        {
          return this.issueCodeValue;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal FSharpList<HostIntake.PathSeg> IssuePath
      {
        [DebuggerNonUserCode]
        get
        {
          return this.issuePathValue;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal int Seq
      {
        [DebuggerNonUserCode]
        get
        {
          return this.seqValue;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal string Text
      {
        [DebuggerNonUserCode]
        get
        {
          return this.textValue;
        }
      }

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostIntake.SchemaIssue))]
      internal SchemaIssue(string issueCode, FSharpList<HostIntake.PathSeg> issuePath, int seq, string text)
      {
        this.issueCodeValue = issueCode;
        this.issuePathValue = issuePath;
        this.seqValue = seq;
        this.textValue = text;
      }

      /// <summary>
      /// F#'s %+A printer formats the record structurally with field names, so the output includes
      /// every path segment.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HostIntake.SchemaIssue, string>>(new PrintfFormat<FSharpFunc<HostIntake.SchemaIssue, string>, Unit, string, string, HostIntake.SchemaIssue>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders issues by code, then by path, then by seq, then by text, and each later field only
      /// breaks ties. For example, ("E1", [], 7, "x") sorts before ("E1", [], 9, "a") because seq
      /// decides before the text is reached. A non-null issue sorts after null.
      /// </summary>
      public int CompareTo(HostIntake.SchemaIssue obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            IComparer genericComparer1 = LanguagePrimitives.GenericComparer;
            // Ordinal comparison, so "Z" sorts before "a". The raw difference is returned, so
            // callers must test the sign rather than expect exactly -1 or 1.
            int num1 = string.CompareOrdinal(this.issueCodeValue, obj.issueCodeValue);
            if (num1 < 0)
              return num1;
            if (num1 > 0)
              return num1;
            IComparer genericComparer2 = LanguagePrimitives.GenericComparer;
            // F# lists compare element by element, and a list that is a proper prefix of another
            // sorts first.
            int num2 = this.issuePathValue.CompareTo(obj.issuePathValue, genericComparer2);
            if (num2 < 0)
              return num2;
            if (num2 > 0)
              return num2;
            IComparer genericComparer3 = LanguagePrimitives.GenericComparer;
            int seq1 = this.seqValue;
            int seq2 = obj.seqValue;
            // (a > b) - (a < b) yields -1, 0 or 1 without subtracting the values. Seq 3 against 7
            // gives 0 - 1 = -1, and int.MinValue against int.MaxValue cannot overflow.
            int num3 = seq1 > seq2 ? 1 : 0;
            int num4 = seq1 < seq2 ? 1 : 0;
            int num5 = num3 - num4;
            if (num5 < 0)
              return num5;
            if (num5 > 0)
              return num5;
            IComparer genericComparer4 = LanguagePrimitives.GenericComparer;
            // The message text is the last tie-breaker, again ordinal.
            return string.CompareOrdinal(this.textValue, obj.textValue);
          }
          return 1;
        }
        return obj != null ? -1 : 0;
      }

      public int CompareTo(object obj)
      {
        // The cast throws InvalidCastException for an object that is not a SchemaIssue. A null
        // object casts to null and gives 1.
        return this.CompareTo((HostIntake.SchemaIssue) obj);
      }

      /// <summary>
      /// Uses the same order as the typed overload, but passes comp to the path-list comparison. A
      /// caller-supplied comparer therefore affects only how segments are ordered.
      /// </summary>
      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        HostIntake.SchemaIssue other = (HostIntake.SchemaIssue) obj;
        if (this != null)
        {
          if (other != null)
          {
            int num1 = string.CompareOrdinal(this.issueCodeValue, other.issueCodeValue);
            if (num1 < 0)
              return num1;
            if (num1 > 0)
              return num1;
            int num2 = this.issuePathValue.CompareTo(other.issuePathValue, comp);
            if (num2 < 0)
              return num2;
            if (num2 > 0)
              return num2;
            int seq = this.seqValue;
            int num3 = other.seqValue;
            int num4 = seq > num3 ? 1 : 0;
            int num5 = seq < num3 ? 1 : 0;
            int num6 = num4 - num5;
            if (num6 < 0)
              return num6;
            if (num6 > 0)
              return num6;
            return string.CompareOrdinal(this.textValue, other.textValue);
          }
          return 1;
        }
        return other != null ? -1 : 0;
      }

      /// <summary>
      /// Folds the fields in reverse declaration order: text, seq, path, code. Each step adds the
      /// constant, the field's hash, and (h &lt;&lt; 6) + (h &gt;&gt; 2) of the running value h.
      /// Int arithmetic wraps silently on overflow in the default unchecked context. Null strings
      /// count as 0, and the path hash goes through comp. Equals compares the same four fields, so
      /// issues that Equals treats as equal also hash alike.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          int num1 = 0;
          int num2 = -1640531527;
          string text = this.textValue;
          int num3 = text == null ? 0 : text.GetHashCode();
          num1 = num2 + (num3 + ((num1 << 6) + (num1 >> 2)));
          num1 = -1640531527 + (this.seqValue + ((num1 << 6) + (num1 >> 2)));
          num1 = -1640531527 + (this.issuePathValue.GetHashCode(comp) + ((num1 << 6) + (num1 >> 2)));
          int num4 = -1640531527;
          text = this.issueCodeValue;
          int num5 = text == null ? 0 : text.GetHashCode();
          num1 = num4 + (num5 + ((num1 << 6) + (num1 >> 2)));
          return num1;
        }
        return 0;
      }

      /// <summary>
      /// Delegates to the comparer overload with F#'s generic equality comparer.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// All four fields must match: codes and texts ordinally, seq exactly, and the path lists
      /// element by element through comp. The checks stop at the first mismatch.
      /// </summary>
      internal bool Equals(HostIntake.SchemaIssue obj, System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(this.issueCodeValue, obj.issueCodeValue) && this.issuePathValue.Equals(obj.issuePathValue, comp) && this.seqValue == obj.seqValue)
              return string.Equals(this.textValue, obj.textValue);
            return false;
          }
          return false;
        }
        return obj == null;
      }

      [DebuggerHidden]
      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      {
        HostIntake.SchemaIssue schemaIssue = this;
        HostIntake.SchemaIssue that = obj as HostIntake.SchemaIssue;
        if (that != null)
          return schemaIssue.Equals(that, comp);
        return false;
      }

      /// <summary>
      /// Path lists are compared with F#'s ER equality intrinsic instead of a caller-supplied
      /// comparer. The other three fields follow the rules of the overload above.
      /// </summary>
      public bool Equals(HostIntake.SchemaIssue obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(this.issueCodeValue, obj.issueCodeValue))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<HostIntake.PathSeg>>(this.issuePathValue, obj.issuePathValue) && this.seqValue == obj.seqValue)
                return string.Equals(this.textValue, obj.textValue);
              return false;
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      [DebuggerHidden]
      public sealed override bool Equals(object obj)
      {
        // Anything that is not a SchemaIssue, including null, gives false.
        HostIntake.SchemaIssue that = obj as HostIntake.SchemaIssue;
        if (that != null)
          return this.Equals(that);
        return false;
      }
    }

    /// <summary>
    /// Two-argument closure over jsonEquals. Deriving from the optimized closure base lets F#
    /// callers pass both nodes in one call instead of building an intermediate function.
    /// </summary>
    [Serializable]
    internal sealed class JsonEqualityComparer : OptimizedClosures.FSharpFunc<JsonNode, JsonNode, bool>
    {
      [DebuggerNonUserCode]
      internal JsonEqualityComparer()
      {
      }

      public override bool Invoke(JsonNode a, JsonNode b)
      {
        return HostIntake.jsonEquals(a, b);
      }

      internal static readonly HostIntake.JsonEqualityComparer Instance = new HostIntake.JsonEqualityComparer();
    }

    /// <summary>
    /// Tests one property against the captured object Source3. It returns true only when Source3
    /// has the same key and jsonEquals holds for the two values.
    /// </summary>
    [Serializable]
    internal sealed class PropertyMatchPredicate : FSharpFunc<KeyValuePair<string, JsonNode>, bool>
    {
      public JsonObject Source3;

      [DebuggerNonUserCode]
      internal PropertyMatchPredicate(JsonObject y)
      {
        this.Source3 = y;
      }

      public override bool Invoke(KeyValuePair<string, JsonNode> kv)
      {
        // The key is checked first so that a property whose value is JSON null does not match an
        // absent key. For example, {"a":null} tested against {} gives false.
        if (this.Source3.ContainsKey(kv.Key))
          return HostIntake.jsonEquals(kv.Value, this.Source3[kv.Key]);
        return false;
      }
    }

    /// <summary>
    /// Reports whether the captured node's kind fits one type name. Names match exactly and
    /// case-sensitively, so any other name, such as "Integer" or "float", gives false.
    /// </summary>
    [Serializable]
    internal sealed class JsonTypeMatcher : FSharpFunc<string, bool>
    {
      public JsonNode node;
      public JsonValueKind kind;

      [DebuggerNonUserCode]
      internal JsonTypeMatcher(JsonNode node, JsonValueKind kind)
      {
        this.node = node;
        this.kind = kind;
      }

      public override bool Invoke(string name)
      {
        if (string.Equals(name, "object"))
          return this.kind == JsonValueKind.Object;
        if (string.Equals(name, "array"))
          return this.kind == JsonValueKind.Array;
        if (string.Equals(name, "string"))
          return this.kind == JsonValueKind.String;
        // JSON booleans appear as two separate kinds, so both True and False count.
        if (string.Equals(name, "boolean"))
          return this.kind == JsonValueKind.True || this.kind == JsonValueKind.False;
        if (string.Equals(name, "null"))
          return this.kind == JsonValueKind.Null;
        if (string.Equals(name, "number"))
          return this.kind == JsonValueKind.Number;
        // The kind is Number for both 3 and 3.5, so "integer" also requires isIntegral on the node
        // itself.
        if (string.Equals(name, "integer"))
          return this.kind == JsonValueKind.Number && HostIntake.isIntegral(this.node);
        return false;
      }
    }

    /// <summary>
    /// Forwards its string to Inner unchanged. CurriedStringFunc wraps each partial result in this
    /// class.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapper : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncWrapper(FSharpFunc<string, string> clo2)
      {
        this.Inner = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies Inner to the first string and wraps the returned one-argument function, so
    /// Invoke(a).Invoke(b) computes Inner(a)(b).
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.Inner = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo2 = this.Inner.Invoke(arg10);
        return new HostIntake.StringFuncWrapper(clo2);
      }
    }

    /// <summary>
    /// Tests one allowed value against the captured node using jsonEquals. The allowed value is
    /// passed as the first argument.
    /// </summary>
    [Serializable]
    internal sealed class NodeEqualsPredicate : FSharpFunc<JsonNode, bool>
    {
      public JsonNode node;

      [DebuggerNonUserCode]
      internal NodeEqualsPredicate(JsonNode node)
      {
        this.node = node;
      }

      public override bool Invoke(JsonNode allowed)
      {
        return HostIntake.jsonEquals(allowed, this.node);
      }
    }

    /// <summary>
    /// Produces the text form of a node. A null reference, which is how System.Text.Json.Nodes
    /// represents JSON null, prints as the literal null and is never passed to serialize.
    /// </summary>
    [Serializable]
    internal sealed class NodeSerializer : FSharpFunc<JsonNode, string>
    {
      [DebuggerNonUserCode]
      internal NodeSerializer()
      {
      }

      public override string Invoke(JsonNode v)
      {
        if (v == null)
          return "null";
        return HostIntake.serialize(v);
      }

      internal static readonly HostIntake.NodeSerializer Instance = new HostIntake.NodeSerializer();
    }

    /// <summary>
    /// Ordinal string ordering as an F# two-argument function. The result is a raw difference, for
    /// example CompareOrdinal("Z", "a") is negative, so callers must check only the sign.
    /// </summary>
    [Serializable]
    internal sealed class OrdinalStringComparer : OptimizedClosures.FSharpFunc<string, string, int>
    {
      [DebuggerNonUserCode]
      internal OrdinalStringComparer()
      {
      }

      public override int Invoke(string a, string b)
      {
        return string.CompareOrdinal(a, b);
      }

      internal static readonly HostIntake.OrdinalStringComparer Instance = new HostIntake.OrdinalStringComparer();
    }

    /// <summary>
    /// Selects keys that are neither present in known nor prefixed with "x-". With known =
    /// {"type"}: "type" is rejected, "x-note" is rejected, and "extra" is accepted.
    /// </summary>
    [Serializable]
    internal sealed class ExtensionKeyFilter : FSharpFunc<string, bool>
    {
      public JsonObject known;

      [DebuggerNonUserCode]
      internal ExtensionKeyFilter(JsonObject known)
      {
        this.known = known;
      }

      public override bool Invoke(string key)
      {
        // The prefix test is ordinal and case-sensitive, so "X-note" is still accepted.
        if (!known.ContainsKey(key))
          return !key.StartsWith("x-", StringComparison.Ordinal);
        return false;
      }
    }

    /// <summary>
    /// Projects a property to its name. It holds no state and is shared through Instance.
    /// </summary>
    [Serializable]
    internal sealed class PropertyKeySelector : FSharpFunc<KeyValuePair<string, JsonNode>, string>
    {
      [DebuggerNonUserCode]
      internal PropertyKeySelector()
      {
      }

      public override string Invoke(KeyValuePair<string, JsonNode> kv)
      {
        return kv.Key;
      }

      internal static readonly HostIntake.PropertyKeySelector Instance = new HostIntake.PropertyKeySelector();
    }

    /// <summary>
    /// Forwards its int to Inner. CurriedIntToStringFunc wraps each partial result in this class.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringWrapper : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntToStringWrapper(FSharpFunc<int, string> clo2)
      {
        this.Inner = clo2;
      }

      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies Inner to the first int and wraps the returned function, so Invoke(a).Invoke(b)
    /// computes Inner(a)(b).
    /// </summary>
    [Serializable]
    internal sealed class CurriedIntToStringFunc : FSharpFunc<int, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal CurriedIntToStringFunc(FSharpFunc<int, FSharpFunc<int, string>> clo1)
      {
        this.Inner = clo1;
      }

      public override FSharpFunc<int, string> Invoke(int arg10)
      {
        FSharpFunc<int, string> clo2 = this.Inner.Invoke(arg10);
        return new HostIntake.IntToStringWrapper(clo2);
      }
    }

    /// <summary>
    /// Single-argument int-to-string closure that forwards to Inner without changing the value or
    /// the result.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringFunc : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntToStringFunc(FSharpFunc<int, string> clo2)
      {
        this.Inner = clo2;
      }

      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }
  }
}
