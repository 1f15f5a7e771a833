/*
 * Equality for two small union-like types and a set of F# function objects used to match branches
 * of key/JSON pairs against an optional request object. A BranchPosition is one of three cases:
 * `_NoBranches`, `_Outside`, or `Located`, which carries an index, an optional next branch and a
 * list of pending branches. Both BranchPosition and Conjunct compare their case tags first, and
 * compare fields only when the tags match. The function objects are passed to F# list operations:
 * RequestValueLookup produces (key, value) pairs from the request, and BranchMatcher,
 * GivenPairMatcher and KeyValueMatcher test a branch against those pairs with `jsonEquals`.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Host
{
  public static partial class HostIntake
  {
    internal abstract partial class BranchPosition : IEquatable<BranchPosition>, IStructuralEquatable
    {
      /// <summary>
      /// Compares with a caller-supplied comparer, which is passed down to the `_next` and
      /// `_pending` comparisons; the result is false whenever the two values are different cases.
      /// </summary>
      internal bool Equals(BranchPosition obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // Maps each case to a tag: `_Outside` is 2, `Located` is 1, and anything else
            // (`_NoBranches`) is 0. The casts below are valid only because the tags are checked
            // equal first.
            int num = ((this is _Outside) ? 2 : ((this is Located) ? 1 : 0));
            int num2 = ((obj is _Outside) ? 2 : ((obj is Located) ? 1 : 0));
            if (num == num2)
            {
              if (this is Located)
              {
                Located at = (Located)this;
                Located at2 = (Located)obj;
                // The cheap int check on `_index` runs before the deeper list comparisons, so
                // positions at different indexes are rejected without walking any JSON.
                if (at._index == at2._index)
                {
                  // A None `_next` never equals a Some `_next`; two Some values are compared
                  // structurally through `comp`.
                  if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, at._next, at2._next))
                  {
                    return false;
                  }

                  FSharpList<FSharpList<Tuple<string, JsonNode>>> pending = at._pending;
                  FSharpList<FSharpList<Tuple<string, JsonNode>>> obj2 = at2._pending;
                  // The F# list's structural Equals walks both lists of branches element by
                  // element, using the same comparer for every nested pair.
                  return pending.Equals(obj2, comp);
                }

                return false;
              }

              // `_NoBranches` and `_Outside` carry no fields, so two values of the same such case
              // are always equal.
              return true;
            }

            return false;
          }

          return false;
        }

        return obj == null;
      }

      /// <summary>
      /// Entry point for IStructuralEquatable; a null argument or one of another type gives false
      /// instead of throwing.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        BranchPosition branchPosition = this;
        BranchPosition branchPosition2 = obj as BranchPosition;
        if (branchPosition2 != null)
        {
          return branchPosition.Equals(branchPosition2, comp);
        }

        return false;
      }

      /// <summary>
      /// Same steps as the comparer overload, but `_next` and `_pending` use F#'s default
      /// equivalence-relation generic equality, not an outer comparer.
      /// </summary>
      public bool Equals(BranchPosition obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num = ((this is _Outside) ? 2 : ((this is Located) ? 1 : 0));
            int num2 = ((obj is _Outside) ? 2 : ((obj is Located) ? 1 : 0));
            if (num == num2)
            {
              if (this is Located)
              {
                Located at = (Located)this;
                Located at2 = (Located)obj;
                if (at._index == at2._index)
                {
                  if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(at._next, at2._next))
                  {
                    return false;
                  }

                  return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(at._pending, at2._pending);
                }

                return false;
              }

              return true;
            }

            return false;
          }

          return false;
        }

        return obj == null;
      }

      /// <summary>
      /// Sealed, so every case class shares this object equality, which forwards to the typed
      /// overload above.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        BranchPosition branchPosition = obj as BranchPosition;
        if (branchPosition != null)
        {
          return Equals(branchPosition);
        }

        return false;
      }

      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(NoBranchesDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class _NoBranches : BranchPosition
      {
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BranchPosition))]
        [DebuggerNonUserCode]
        internal _NoBranches()
          : base()
        {
        }
      }

      /// <summary>
      /// The only case with data; its three fields are set once in the constructor and are
      /// read-only afterwards.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(AtDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class Located : BranchPosition
      {
        /// <summary>
        /// Compared first in equality; two Located values with different indexes are never equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _index;

        /// <summary>
        /// In an F# option, None is held as null, so callers test this field against null before
        /// reading Value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<FSharpList<Tuple<string, JsonNode>>> _next;

        /// <summary>
        /// Each inner list is one branch of key/JSON pairs; equality compares the branches in
        /// order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<FSharpList<Tuple<string, JsonNode>>> _pending;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BranchPosition))]
        [DebuggerNonUserCode]
        internal Located(int _index, FSharpOption<FSharpList<Tuple<string, JsonNode>>> _next, FSharpList<FSharpList<Tuple<string, JsonNode>>> _pending)
          : base()
        {
          this._index = _index;
          this._next = _next;
          this._pending = _pending;
        }

        /// <summary>
        /// The mapping numbers 0, 1 and 2 follow the constructor's argument order: index, next,
        /// pending.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        internal int index => _index;

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        internal FSharpOption<FSharpList<Tuple<string, JsonNode>>> next => _next;

        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        [DebuggerNonUserCode]
        internal FSharpList<FSharpList<Tuple<string, JsonNode>>> pending => _pending;
      }

      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(OutsideDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class _Outside : BranchPosition
      {
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BranchPosition))]
        [DebuggerNonUserCode]
        internal _Outside()
          : base()
        {
        }
      }

      [SpecialName]
      internal class NoBranchesDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal _NoBranches _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BranchPosition))]
        [DebuggerNonUserCode]
        public NoBranchesDebugView(_NoBranches obj)
        {
          _obj = obj;
        }
      }

      /// <summary>
      /// The debugger shows this proxy in place of a Located value, exposing its three fields as
      /// public properties.
      /// </summary>
      [SpecialName]
      internal class AtDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Located _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BranchPosition))]
        [DebuggerNonUserCode]
        public AtDebugView(Located obj)
        {
          _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public int index => _obj._index;

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        public FSharpOption<FSharpList<Tuple<string, JsonNode>>> next => _obj._next;

        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        [DebuggerNonUserCode]
        public FSharpList<FSharpList<Tuple<string, JsonNode>>> pending => _obj._pending;
      }

      [SpecialName]
      internal class OutsideDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal _Outside _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BranchPosition))]
        [DebuggerNonUserCode]
        public OutsideDebugView(_Outside obj)
        {
          _obj = obj;
        }
      }
    }

    /// <summary>
    /// Turns a (key, values) pair into (key, first value). It reads `Head`, so an empty value list
    /// throws instead of producing a pair.
    /// </summary>
    [Serializable]
    internal sealed class FirstValueSelector : FSharpFunc<Tuple<string, FSharpList<JsonNode>>, Tuple<string, JsonNode>>
    {
      /// <summary>
      /// The selector keeps no state, so one shared instance serves every call.
      /// </summary>
      internal static readonly FirstValueSelector Instance = new FirstValueSelector();

      [DebuggerNonUserCode]
      internal FirstValueSelector()
      {
      }

      public override Tuple<string, JsonNode> Invoke(Tuple<string, FSharpList<JsonNode>> tupledArg)
      {
        string item = tupledArg.Item1;
        FSharpList<JsonNode> item2 = tupledArg.Item2;
        return new Tuple<string, JsonNode>(item, item2.Head);
      }
    }

    /// <summary>
    /// Rewrites a single pair: if its key equals `key`, the pair's JSON is swapped for `value`;
    /// otherwise a new tuple holding the same node is returned.
    /// </summary>
    [Serializable]
    internal sealed class KeyValueReplacer : FSharpFunc<Tuple<string, JsonNode>, Tuple<string, JsonNode>>
    {
      public string key;

      public JsonNode value;

      [DebuggerNonUserCode]
      internal KeyValueReplacer(string key, JsonNode value)
      {
        this.key = key;
        this.value = value;
      }

      public override Tuple<string, JsonNode> Invoke(Tuple<string, JsonNode> tupledArg)
      {
        string item = tupledArg.Item1;
        JsonNode item2 = tupledArg.Item2;
        // `string.Equals` is ordinal and case-sensitive, so "Id" does not match "id"; two null
        // keys do match.
        if (string.Equals(item, key))
        {
          return new Tuple<string, JsonNode>(item, value);
        }

        return new Tuple<string, JsonNode>(item, item2);
      }
    }

    /// <summary>
    /// Stateless projection that keeps the key and drops the list of values.
    /// </summary>
    [Serializable]
    internal sealed class KeySelector : FSharpFunc<Tuple<string, FSharpList<JsonNode>>, string>
    {
      internal static readonly KeySelector Instance = new KeySelector();

      [DebuggerNonUserCode]
      internal KeySelector()
      {
      }

      public override string Invoke(Tuple<string, FSharpList<JsonNode>> tupledArg)
      {
        return tupledArg.Item1;
      }
    }

    /// <summary>
    /// Looks up one key in the optional request. When `requestValue` finds a value it returns
    /// Some((key, value)), otherwise None (null), which suits F#'s choose-style list functions.
    /// </summary>
    [Serializable]
    internal sealed class RequestValueLookup : FSharpFunc<string, FSharpOption<Tuple<string, JsonNode>>>
    {
      public FSharpOption<JsonObject> request;

      [DebuggerNonUserCode]
      internal RequestValueLookup(FSharpOption<JsonObject> request)
      {
        this.request = request;
      }

      public override FSharpOption<Tuple<string, JsonNode>> Invoke(string key)
      {
        FSharpOption<JsonNode> fSharpOption = HostIntake.requestValue(request, key);
        if (fSharpOption != null)
        {
          FSharpOption<JsonNode> fSharpOption2 = fSharpOption;
          JsonNode value = fSharpOption2.Value;
          // The key is paired with its value so that later matchers can compare both parts.
          return FSharpOption<Tuple<string, JsonNode>>.Some(new Tuple<string, JsonNode>(key, value));
        }

        return null;
      }
    }

    /// <summary>
    /// A pair matches only if its key is ordinally equal to `Key2` and its JSON is equal under
    /// `jsonEquals`; `jsonEquals` runs only after the keys match.
    /// </summary>
    [Serializable]
    internal sealed class KeyValueMatcher : FSharpFunc<Tuple<string, JsonNode>, bool>
    {
      public string Key2;

      public JsonNode Value2;

      [DebuggerNonUserCode]
      internal KeyValueMatcher(string key, JsonNode value)
      {
        this.Key2 = key;
        this.Value2 = value;
      }

      public override bool Invoke(Tuple<string, JsonNode> tupledArg)
      {
        string item = tupledArg.Item1;
        JsonNode item2 = tupledArg.Item2;
        if (string.Equals(item, Key2))
        {
          return HostIntake.jsonEquals(item2, Value2);
        }

        return false;
      }
    }

    /// <summary>
    /// True when at least one entry in `given` has the same key and an equal JSON value as the
    /// tested pair. For example, with given [("a",1);("b",2)], the pair ("b",2) matches and ("b",3)
    /// does not.
    /// </summary>
    [Serializable]
    internal sealed class GivenPairMatcher : FSharpFunc<Tuple<string, JsonNode>, bool>
    {
      public FSharpList<Tuple<string, JsonNode>> given;

      [DebuggerNonUserCode]
      internal GivenPairMatcher(FSharpList<Tuple<string, JsonNode>> given)
      {
        this.given = given;
      }

      public override bool Invoke(Tuple<string, JsonNode> tupledArg)
      {
        string item = tupledArg.Item1;
        JsonNode item2 = tupledArg.Item2;
        // A new KeyValueMatcher is built for each tested pair and passed to `Exists`, which stops
        // at the first match.
        return ListModule.Exists(new KeyValueMatcher(item, item2), given);
      }
    }

    /// <summary>
    /// Decides whether a branch is satisfied: every pair in the branch must occur in `given`.
    /// </summary>
    [Serializable]
    internal sealed class BranchMatcher : FSharpFunc<FSharpList<Tuple<string, JsonNode>>, bool>
    {
      public FSharpList<string> keys;

      public FSharpList<Tuple<string, JsonNode>> given;

      [DebuggerNonUserCode]
      internal BranchMatcher(FSharpList<string> keys, FSharpList<Tuple<string, JsonNode>> given)
      {
        this.keys = keys;
        this.given = given;
      }

      public override bool Invoke(FSharpList<Tuple<string, JsonNode>> branch)
      {
        // The length check comes first; if `given` and `keys` differ in length the branch is
        // rejected without looking at it. For example, keys ["a";"b"] with given [("a",1)] gives
        // false even for branch [("a",1)].
        if (given.Length == keys.Length)
        {
          // `ForAll` returns true for an empty branch, so once the lengths agree an empty branch
          // always matches.
          return ListModule.ForAll(new GivenPairMatcher(given), branch);
        }

        return false;
      }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    internal abstract partial class Conjunct : IEquatable<Conjunct>, IStructuralEquatable
    {
      /// <summary>
      /// Every Opaque value is this one shared instance, so the Opaque property never allocates.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly Conjunct _unique_Opaque = new _Opaque();

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Conjunct))]
      [DebuggerNonUserCode]
      internal Conjunct()
      {
      }

      /// <summary>
      /// Builds the `Needs` case, which pairs a key with the JSON value it requires.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      internal static Conjunct NewNeeds(string _key, JsonNode _value)
      {
        return new Needs(_key, _value);
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal bool IsNeeds => this is Needs;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal static Conjunct Opaque
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        get
        {
          return _unique_Opaque;
        }
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal bool IsOpaque => this is _Opaque;

      /// <summary>
      /// Needs is tag 0 and Opaque is tag 1; equality and hashing use the same numbering.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal int Tag => (this is _Opaque) ? 1 : 0;

      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        // Text shown by the debugger, through F#'s structured `%A` formatting.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Conjunct, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Conjunct, string>, Unit, string, string, Conjunct>("%+A")).Invoke(this);
      }

      /// <summary>
      /// For Needs, the value hash is mixed in first and the key hash second. Each step is num =
      /// -1640531527 + h + ((num &lt;&lt; 6) + (num &gt;&gt; 2)), which wraps on overflow. Starting
      /// from num = 0 with value hash 10, the first step gives -1640531517, and the key hash is
      /// then folded into that result.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          if (this is Needs)
          {
            Needs needs = (Needs)this;
            num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, needs._value) + ((num << 6) + (num >> 2)));
            // A null key adds 0, so hashing a Needs with a null key does not throw.
            num = -1640531527 + (((needs._key != null) ? needs._key.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
            return num;
          }

          // An Opaque value hashes to its tag 1; any other case not handled above hashes to 0.
          return (this is _Opaque) ? 1 : 0;
        }

        return 0;
      }

      /// <summary>
      /// Uses F#'s generic equality comparer, so the hash agrees with the default structural
      /// comparison of the value.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      internal bool Equals(Conjunct obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // Tag check before the casts; a Needs is never equal to an Opaque.
            int num = ((this is _Opaque) ? 1 : 0);
            int num2 = ((obj is _Opaque) ? 1 : 0);
            if (num == num2)
            {
              if (this is Needs)
              {
                Needs needs = (Needs)this;
                Needs needs2 = (Needs)obj;
                // Keys are compared ordinally before the values, so a key mismatch skips the JSON
                // comparison.
                if (string.Equals(needs._key, needs2._key))
                {
                  // The JSON values are compared through the supplied comparer, so the caller
                  // decides what makes two nodes equal.
                  return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, needs._value, needs2._value);
                }

                return false;
              }

              // Two Opaque values are equal, since they have no fields.
              return true;
            }

            return false;
          }

          return false;
        }

        return obj == null;
      }

      /// <summary>
      /// Comparer-based equality for arbitrary objects; a null argument or one of another type
      /// gives false.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        Conjunct conjunct = obj as Conjunct;
        if (conjunct != null)
        {
          return Equals(conjunct, comp);
        }

        return false;
      }
    }
  }
}
