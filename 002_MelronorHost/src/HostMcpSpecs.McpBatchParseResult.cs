/*
 * Defines the result of parsing an MCP request body as a four-case tagged union: a single JSON
 * object, a list of batch elements, a too-large marker carrying an int, or a top-level protocol
 * error object. Each case is a nested subclass that passes a fixed tag to the base constructor,
 * and `Tag` alone drives the `IsX` properties, hashing and both equality paths. Callers build
 * values only through the static `NewX` factories, because every constructor is internal. The same
 * file adds the `InvalidRpc` case of `McpBatchElement` and debugger proxy views for both unions,
 * so a debugger shows a single `Item` member instead of raw fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Host;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Melronor.Host
{
  public static partial class HostMcpSpecs
  {
    public abstract partial class McpBatchElement
    {
      public partial class InvalidRpc : McpBatchElement
      {
        /// <summary>
        /// Stores the JSON object as is in the `item` field declared in another part of this class.
        /// The constructor is internal, so only this assembly can create the case.
        /// `DynamicDependency` keeps `McpBatchElement`'s fields and properties alive under trimming
        /// whenever this constructor is kept.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.McpBatchElement))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InvalidRpc(JsonObject item)
        {
          this.item = item;
        }
        /// <summary>
        /// Returns the stored object itself, so changes made through it are seen by every holder.
        /// The mapping marks it as field 0 of case 1, which is how FSharp.Core reflection finds the
        /// payload.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public JsonObject Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return item;
          }
        }
      }
      /// <summary>
      /// Debugger proxy for `ValidRpc`: the debugger creates it with the case instance and shows
      /// only `Item`, which reads the `item` field directly.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class ValidRpcDebugView
      {
        /// <summary>
        /// Hidden so that the proxy's watch window lists `Item` and not the wrapped instance as
        /// well.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal ValidRpc _obj;
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.McpBatchElement))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public ValidRpcDebugView(ValidRpc obj)
        {
          _obj = obj;
        }
        /// <summary>
        /// Case index 0 here has to match the index used on `ValidRpc`'s own property for
        /// reflection-based printing to agree.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public JsonObject Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return _obj.item;
          }
        }
      }
      /// <summary>
      /// Debugger proxy for `InvalidRpc`, built the same way as the `ValidRpc` view; its case index
      /// 1 matches `InvalidRpc.Item`.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class InvalidRpcDebugView
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal InvalidRpc _obj;
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.McpBatchElement))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public InvalidRpcDebugView(InvalidRpc obj)
        {
          _obj = obj;
        }
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public JsonObject Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return _obj.item;
          }
        }
      }
    }

    [CompilationMapping(SourceConstructFlags.SumType)]
    [global::System.Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract partial class McpBatchParseResult : global::System.IEquatable<McpBatchParseResult>, IStructuralEquatable
    {
      /// <summary>
      /// Case 0 of the parse result: one JSON-RPC object. The debugger shows it through
      /// `SingleRpcDebugView` and labels it with `__DebugDisplay`.
      /// </summary>
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(SingleRpcDebugView))]
      public class SingleRpc : McpBatchParseResult
      {
        /// <summary>
        /// Readonly and assigned once in the constructor. Hashing and equality read this field
        /// rather than the `Item` property.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly JsonObject item;
        /// <summary>
        /// Passes tag 0 to the base. That value must stay in step with `IsSingleRpc` and the `case
        /// 0` branches of `GetHashCode` and both `Equals` methods, since those casts trust the tag.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.McpBatchParseResult))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SingleRpc(JsonObject item) : base(0)
        {
          this.item = item;
        }
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public JsonObject Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return item;
          }
        }
      }
      /// <summary>
      /// Public entry point for building this case, since the constructor is internal. It returns
      /// the base type so callers stay within the union. No argument check is done here.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public static McpBatchParseResult NewSingleRpc(JsonObject item)
      {
        return new SingleRpc(item);
      }
      /// <summary>
      /// Tests the stored tag rather than the runtime type; it agrees with `this is SingleRpc` only
      /// while the constructor keeps passing 0.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsSingleRpc
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return (this.Tag == 0);
        }
      }
      /// <summary>
      /// Case 1: the elements of a batch request as an immutable F# list of `McpBatchElement`
      /// values. Nothing in this file rejects an empty list.
      /// </summary>
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(BatchRpcDebugView))]
      public class BatchRpc : McpBatchParseResult
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly FSharpList<McpBatchElement> item;
        /// <summary>
        /// Passes tag 1, which pairs with `IsBatchRpc` and the `case 1` branches below.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.McpBatchParseResult))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BatchRpc(FSharpList<McpBatchElement> item) : base(1)
        {
          this.item = item;
        }
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public FSharpList<McpBatchElement> Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return item;
          }
        }
      }
      /// <summary>
      /// Wraps the list without copying it; since F# lists are immutable, sharing it is harmless.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public static McpBatchParseResult NewBatchRpc(FSharpList<McpBatchElement> item)
      {
        return new BatchRpc(item);
      }
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsBatchRpc
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return (this.Tag == 1);
        }
      }
      /// <summary>
      /// Case 2: carries only an int payload. It takes no JSON object, so a caller cannot build a
      /// response body from this case alone.
      /// </summary>
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(BatchTooLargeDebugView))]
      public class BatchTooLarge : McpBatchParseResult
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int item;
        /// <summary>
        /// Passes tag 2. The int is stored exactly as given; no range check is applied, so zero or
        /// negative values are accepted.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.McpBatchParseResult))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BatchTooLarge(int item) : base(2)
        {
          this.item = item;
        }
        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public int Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return item;
          }
        }
      }
      /// <summary>
      /// Factory for case 2. Because the payload is hashed and compared as a plain int, two values
      /// made from the same number are equal.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public static McpBatchParseResult NewBatchTooLarge(int item)
      {
        return new BatchTooLarge(item);
      }
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsBatchTooLarge
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return (this.Tag == 2);
        }
      }
      /// <summary>
      /// Case 3: a JSON object describing an error that applies to the whole request rather than to
      /// one batch element.
      /// </summary>
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(ProtocolErrorView))]
      public class TopLevelProtocolError : McpBatchParseResult
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly JsonObject item;
        /// <summary>
        /// Passes tag 3, which pairs with `IsTopLevelProtocolError` and the `case 3` branches of
        /// hashing and equality.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.McpBatchParseResult))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TopLevelProtocolError(JsonObject item) : base(3)
        {
          this.item = item;
        }
        [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public JsonObject Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return item;
          }
        }
      }
      /// <summary>
      /// Factory for case 3; like the others it returns the base type and does no validation.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public static McpBatchParseResult NewTopLevelProtocolError(JsonObject item)
      {
        return new TopLevelProtocolError(item);
      }
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public bool IsTopLevelProtocolError
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return (this.Tag == 3);
        }
      }
      /// <summary>
      /// The case discriminator, 0 through 3. Callers can switch on it instead of type-testing, and
      /// every `IsX` property compares it to a constant.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      public int Tag
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return _tag;
        }
      }
      /// <summary>
      /// Set once by the base constructor from the value each subclass passes. The downcasts in
      /// `GetHashCode` and `Equals` are correct only because this tag always matches the runtime
      /// subclass.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly int _tag;
      /// <summary>
      /// Internal, so code outside this assembly cannot derive a new case. Adding a case here means
      /// giving it a new tag, an `IsX` property, a factory, and a branch in each switch; otherwise
      /// it falls to the `default` branches, which hash to 0 and never compare equal.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.McpBatchParseResult))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal McpBatchParseResult(int _tag)
      {
        this._tag = _tag;
      }
      /// <summary>
      /// Text the debugger shows for any case, produced by F# structured `%A` printing with extra
      /// format flags. The debugger uses it through the `DebuggerDisplay` attribute on each case.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<McpBatchParseResult, string>, Unit, string, string, McpBatchParseResult>("%+0.8A")).Invoke(this);
      }
      /// <summary>
      /// Renders the case name and payload with F# structured `%A` printing, so a `BatchRpc` prints
      /// its whole element list.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<McpBatchParseResult, string>, Unit, string, string, McpBatchParseResult>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Starts from the tag, then mixes in the payload hash as `-1640531527 + (payloadHash + (tag
      /// &lt;&lt; 6) + (tag &gt;&gt; 2))`. For example, `BatchTooLarge 5` gives `-1640531527 + 5 +
      /// 128 + 0 = -1640531394`. Results wrap on overflow in the default unchecked context.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        // The else branch gives 0 for a null receiver.
        if (this != null)
        {
          switch (Tag)
          {
            case 0:
              {
                // Safe cast: tag 0 is only ever set by the `SingleRpc` constructor.
                SingleRpc thisCase = (SingleRpc)(this);
                int num = 0;
                // The JSON object is hashed through the supplied comparer, so the result depends
                // on what `comp` does with a `JsonObject`.
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, thisCase.item) + ((num) << 6) + ((num) >> 2));
                return num;
              }
            case 1:
              {
                BatchRpc thisCase = (BatchRpc)(this);
                int num = 1;
                // Uses the list's own structural hash with the same comparer, which in turn hashes
                // each `McpBatchElement`. With tag 1 the shifts add 64.
                num = -1640531527 + (thisCase.item.GetHashCode(comp) + ((num) << 6) + ((num) >> 2));
                return num;
              }
            case 2:
              {
                BatchTooLarge thisCase = (BatchTooLarge)(this);
                int num = 2;
                // The int payload serves directly as its own hash, so equal numbers always give
                // equal hashes.
                num = -1640531527 + (thisCase.item + ((num) << 6) + ((num) >> 2));
                return num;
              }
            case 3:
              {
                TopLevelProtocolError thisCase = (TopLevelProtocolError)(this);
                int num = 3;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, thisCase.item) + ((num) << 6) + ((num) >> 2));
                return num;
              }
            // An unknown tag hashes to 0; no case in this file reaches this branch.
            default:
              {
                int num = 0;
                return num;
              }
          }
        }
        else
        {
          int num = 0;
          return num;
        }
      }
      /// <summary>
      /// Hashes with F# generic equality semantics, which is consistent with `Equals(object)`.
      /// Sealed so that no case can override hashing on its own.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Structural equality under a supplied comparer, used when the union sits inside other
      /// structural comparisons.
      /// </summary>
      public bool Equals(McpBatchParseResult obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            var thisTag = this._tag;
            var otherTag = obj._tag;
            // Tags are compared first: a `SingleRpc` and a `TopLevelProtocolError` wrapping the
            // same object are still unequal.
            if (thisTag == otherTag)
            {
              switch (Tag)
              {
                case 0:
                  {
                    SingleRpc thisCase = (SingleRpc)(this);
                    SingleRpc otherCase = (SingleRpc)(obj);
                    // The payloads are compared with `comp`, not with `JsonObject.Equals`
                    // directly.
                    var res = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisCase.item, otherCase.item);
                    return res;
                  }
                case 1:
                  {
                    BatchRpc thisCase = (BatchRpc)(this);
                    BatchRpc otherCase = (BatchRpc)(obj);
                    FSharpList<McpBatchElement> thisItems = thisCase.item;
                    FSharpList<McpBatchElement> otherItems = otherCase.item;
                    // Compares the lists element by element under the same comparer; lists of
                    // different length are unequal.
                    var res = thisItems.Equals(otherItems, comp);
                    return res;
                  }
                case 2:
                  {
                    BatchTooLarge thisCase = (BatchTooLarge)(this);
                    BatchTooLarge otherCase = (BatchTooLarge)(obj);
                    // Plain int comparison; the comparer is not needed for this case.
                    var res = thisCase.item == otherCase.item;
                    return res;
                  }
                case 3:
                  {
                    TopLevelProtocolError thisCase = (TopLevelProtocolError)(this);
                    TopLevelProtocolError otherCase = (TopLevelProtocolError)(obj);
                    var res = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, thisCase.item, otherCase.item);
                    return res;
                  }
                // The same fall-back as in hashing: an unknown tag is never equal, not even to
                // itself.
                default:
                  {
                    var res = false;
                    return res;
                  }
              }
            }
            else
            {
              var res = false;
              return res;
            }
          }
          else
          {
            var res = false;
            return res;
          }
        }
        else
        {
          // A null receiver equals only a null argument.
          var res = !(obj != null);
          return res;
        }
      }
      /// <summary>
      /// Any argument that is not a parse result, null included, gives false before the comparer is
      /// used.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        var other = (obj as McpBatchParseResult);
        if (other != null)
        {
          return this.Equals(other, comp);
        }
        else
        {
          return false;
        }
      }
      /// <summary>
      /// `IEquatable` equality, with the same tag-first logic but using FSharp.Core generic
      /// equality on payloads instead of an external comparer.
      /// </summary>
      public bool Equals(McpBatchParseResult obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            var thisTag = this._tag;
            var otherTag = obj._tag;
            if (thisTag == otherTag)
            {
              switch (Tag)
              {
                case 0:
                  {
                    SingleRpc thisCase = (SingleRpc)(this);
                    SingleRpc otherCase = (SingleRpc)(obj);
                    // Compares the two JSON objects with FSharp.Core's generic equality.
                    var res = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisCase.item, otherCase.item);
                    return res;
                  }
                case 1:
                  {
                    BatchRpc thisCase = (BatchRpc)(this);
                    BatchRpc otherCase = (BatchRpc)(obj);
                    // Applies generic equality to the whole list, which walks both lists and
                    // compares each pair of elements.
                    var res = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<McpBatchElement>>(thisCase.item, otherCase.item);
                    return res;
                  }
                case 2:
                  {
                    BatchTooLarge thisCase = (BatchTooLarge)(this);
                    BatchTooLarge otherCase = (BatchTooLarge)(obj);
                    // The same int comparison as in the comparer-based overload.
                    var res = thisCase.item == otherCase.item;
                    return res;
                  }
                case 3:
                  {
                    TopLevelProtocolError thisCase = (TopLevelProtocolError)(this);
                    TopLevelProtocolError otherCase = (TopLevelProtocolError)(obj);
                    var res = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(thisCase.item, otherCase.item);
                    return res;
                  }
                default:
                  {
                    var res = false;
                    return res;
                  }
              }
            }
            else
            {
              // Different tags end the comparison here without looking at either payload.
              var res = false;
              return res;
            }
          }
          else
          {
            var res = false;
            return res;
          }
        }
        else
        {
          // As in the comparer version, a null receiver equals only null.
          var res = !(obj != null);
          return res;
        }
      }
      /// <summary>
      /// Sealed so that every case shares one `object.Equals`, which agrees with the sealed
      /// `GetHashCode`. Non-union arguments give false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        var other = (obj as McpBatchParseResult);
        if (other != null)
        {
          return this.Equals(other);
        }
        else
        {
          return false;
        }
      }
      /// <summary>
      /// Debugger proxy for `SingleRpc`, named in that case's `DebuggerTypeProxy` attribute.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class SingleRpcDebugView
      {
        /// <summary>
        /// Hidden so the debugger lists only `Item`.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal SingleRpc _obj;
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.McpBatchParseResult))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public SingleRpcDebugView(SingleRpc obj)
        {
          _obj = obj;
        }
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public JsonObject Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return _obj.item;
          }
        }
      }
      /// <summary>
      /// Debugger proxy for `BatchRpc`; it exposes the element list, which the debugger can then
      /// expand item by item.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class BatchRpcDebugView
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal BatchRpc _obj;
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.McpBatchParseResult))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public BatchRpcDebugView(BatchRpc obj)
        {
          _obj = obj;
        }
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public FSharpList<McpBatchElement> Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return _obj.item;
          }
        }
      }
      /// <summary>
      /// Debugger proxy for `BatchTooLarge`, showing the int payload as `Item`.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class BatchTooLargeDebugView
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal BatchTooLarge _obj;
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostMcpSpecs.McpBatchParseResult))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public BatchTooLargeDebugView(BatchTooLarge obj)
        {
          _obj = obj;
        }
        /// <summary>
        /// Case index 2 matches the mapping on `BatchTooLarge.Item`, so reflection and the debugger
        /// report the same field.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public int Item
        {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return _obj.item;
          }
        }
      }
    }
  }
}
