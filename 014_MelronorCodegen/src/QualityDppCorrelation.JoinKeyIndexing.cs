/*
 * Defines an identity record for product join matching that holds six optional fields, with
 * structural equality, hashing and token-first ordering, along with small F# function objects that
 * index and resolve ProductJoinKey values. Selector objects each read one optional field (cycle,
 * carrier, lot or bucket) from an identity. IndexedOptionSelector pairs a present value with the
 * identity's position and turns an absent one into None. KeyResolver and IndexedKeyResolver hold
 * identity and key arrays, four maps from a field value to a set of ints, and an array of optional
 * resolved keys, and they pass all of these to ResolveIdentity for one position.
 * RankedMatchPredicate filters candidate positions by key rank and compatibility, SetUnion merges
 * int sets, and the tuple helpers build and split (key, index) pairs.
 */
namespace Melronor.Codegen
{
  public static partial class QualityDppCorrelation
  {
    internal abstract partial class ProductJoinKey : global::System.IEquatable<QualityDppCorrelation.ProductJoinKey>, global::System.Collections.IStructuralEquatable, global::System.IComparable<QualityDppCorrelation.ProductJoinKey>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      internal partial class BucketKeyDebugView
      {
        /// <summary>
        /// Shows the wrapped object's item field in debugger views; each get reads the field again,
        /// so the view shows its current value rather than a snapshot taken when the view was
        /// built.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string Item
        {
        [global::System.Diagnostics.DebuggerNonUserCode]
          get
            {
            return this._obj.item;
            }
        }
      }
    }

    /// <summary>
    /// Record of six optional fields; equality, hashing and ordering cover all six, so two
    /// identities match only when every field agrees, with None equal only to None.
    /// </summary>
    [global::System.Serializable, global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class ProductJoinIdentity : global::System.IEquatable<QualityDppCorrelation.ProductJoinIdentity>, global::System.Collections.IStructuralEquatable, global::System.IComparable<QualityDppCorrelation.ProductJoinIdentity>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// The backing fields are hidden from the debugger so each value appears once, through its
      /// property; token is also the primary sort key, since CompareTo looks at it before any other
      /// field.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> token;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> carrier;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> lot;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> bucket;

      /// <summary>
      /// The only numeric field; it is compared, hashed and tested for equality as an option of
      /// int, so Some 0 and None are different values.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<int> cycle;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> regime;

      /// <summary>
      /// The accessors return the stored option unchanged; the field numbers in CompilationMapping
      /// run 0 through 5 in the same order as the constructor parameters, and that order also sets
      /// the order of equality checks.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> Token
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
        get
          {
          return this.token;
          }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> Carrier
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
        get
          {
          return this.carrier;
          }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> Lot
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
        get
          {
          return this.lot;
          }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> Bucket
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
        get
          {
          return this.bucket;
          }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      internal global::Microsoft.FSharp.Core.FSharpOption<int> Cycle
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
        get
          {
          return this.cycle;
          }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      internal global::Microsoft.FSharp.Core.FSharpOption<string> Regime
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
        get
          {
          return this.regime;
          }
      }

      /// <summary>
      /// Stores the six options exactly as given, with no validation; any mix of Some and None is
      /// accepted, including all None, in which case two such identities tie on token and
      /// CompareIdentityRest decides their order.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(QualityDppCorrelation.ProductJoinIdentity))]
      internal ProductJoinIdentity(global::Microsoft.FSharp.Core.FSharpOption<string> token, global::Microsoft.FSharp.Core.FSharpOption<string> carrier, global::Microsoft.FSharp.Core.FSharpOption<string> lot, global::Microsoft.FSharp.Core.FSharpOption<string> bucket, global::Microsoft.FSharp.Core.FSharpOption<int> cycle, global::Microsoft.FSharp.Core.FSharpOption<string> regime)
      {
        this.token = token;
        this.carrier = carrier;
        this.lot = lot;
        this.bucket = bucket;
        this.cycle = cycle;
        this.regime = regime;
      }

      /// <summary>
      /// Builds the text with F#'s structured %+A format applied to the whole record, so the output
      /// follows the field values and needs no update when a field is added.
      /// </summary>
      public override string ToString()
      {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Uses F#'s GenericComparer for the token, and the nonzero result is returned with its
      /// magnitude intact, so callers should rely only on its sign, not on getting exactly -1 or 1.
      /// </summary>
      public int CompareTo(global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity obj)
      {
        if (this == null)
        {
          if (obj == null)
          {
            return 0;
          }

          return -1;
        }

        // A null argument ranks below any identity, so comparing a real identity with null gives
        // 1.
        if (obj == null)
        {
          return 1;
        }

        // Ordering is by token first; only when tokens compare equal does CompareIdentityRest decide using the
        // remaining fields. In F# option ordering None sorts before any Some, so identities
        // without a token come first.
        int tmp = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.token, obj.token);
        if (tmp < 0)
        {
          return tmp;
        }
        else if (tmp > 0)
        {
          return tmp;
        }

        // Reached only when the tokens compare equal; CompareIdentityRest supplies the tie-break on the other
        // fields.
        return global::Melronor.Codegen.QualityDppCorrelation.CompareIdentityRest(this, obj, null);
      }

      /// <summary>
      /// Casts without checking: an argument of another type throws InvalidCastException, while
      /// null passes the cast and reaches the null branch of the typed overload, giving 1.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity)obj);
      }

      /// <summary>
      /// Same ordering as the typed overload, except that the caller's comp is used for the token
      /// and, through CompareIdentityRestWithComparer, for the remaining fields; this lets an outer
      /// IStructuralComparable comparison reach inside the record.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
        // The cast happens once at the start, so an argument of another type throws
        // InvalidCastException before any comparison runs.
        QualityDppCorrelation.ProductJoinIdentity other = (QualityDppCorrelation.ProductJoinIdentity)obj;
        if (this == null)
        {
          if ((global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity)obj == null)
          {
            return 0;
          }

          return -1;
        }

        if ((global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity)obj == null)
        {
          return 1;
        }

        // comp is applied to the primary key as well, so a custom comparer changes the token order
        // too, not only the tie-break.
        int tmp = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.token, other.token);
        if (tmp < 0)
        {
          return tmp;
        }
        else if (tmp > 0)
        {
          return tmp;
        }

        // Reached only when the tokens compare equal under comp; CompareIdentityRestWithComparer finishes the comparison with
        // the same comparer.
        return global::Melronor.Codegen.QualityDppCorrelation.CompareIdentityRestWithComparer(comp, this, other, null);
      }

      /// <summary>
      /// Equal identities must hash equally, so this method and Equals must cover the same six
      /// fields with the same comparer; a field added to one must be added to the other and to the
      /// comparisons.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        if (this == null)
        {
          return 0;
        }

        // tmp starts at 0, so the shift term adds nothing on the first step; fields are folded
        // from regime first to token last.
        int tmp = 0;
        // Each step adds -1640531527, the field's hash and (tmp << 6) + (tmp >> 2) of the running
        // value. If regime hashes to 0, tmp becomes -1640531527 after this step. Additions wrap on
        // overflow in the default unchecked context, and >> on an int keeps the sign bit.
        tmp = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.regime) + ((tmp <<
          6) + (tmp >>
          2));
        tmp = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(comp, this.cycle) + ((tmp <<
          6) + (tmp >>
          2));
        tmp = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.bucket) + ((tmp <<
          6) + (tmp >>
          2));
        tmp = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.lot) + ((tmp <<
          6) + (tmp >>
          2));
        tmp = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.carrier) + ((tmp <<
          6) + (tmp >>
          2));
        tmp = -1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.token) + ((tmp <<
          6) + (tmp >>
          2));
        return tmp;
      }

      /// <summary>
      /// Goes through the comparer overload with F#'s generic equality comparer, so the
      /// parameterless hash matches what Equals treats as equal.
      /// </summary>
      public override int GetHashCode()
      {
        return ((global::System.Collections.IStructuralEquatable)this).GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Checks token, carrier, lot, bucket, cycle and regime in that order and returns false at
      /// the first mismatch, so later fields are not evaluated; each field uses the caller's comp.
      /// </summary>
      internal bool Equals(QualityDppCorrelation.ProductJoinIdentity obj, global::System.Collections.IEqualityComparer comp)
      {
        if (this == null)
        {
          return (global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity)obj == null;
        }

        if ((global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity)obj == null)
        {
          return false;
        }

        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.token, obj.token))
        {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.carrier, obj.carrier))
          {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.lot, obj.lot))
            {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.bucket, obj.bucket))
              {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(comp, this.cycle, obj.cycle))
                {
                  return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.regime, obj.regime);
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }

      /// <summary>
      /// Only another ProductJoinIdentity can be equal; null or any other type returns false
      /// without calling comp.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        if (obj is global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity)
        {
          return this.Equals((global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity)obj, comp);
        }

        return false;
      }

      /// <summary>
      /// Uses F#'s ER equality with no comparer argument; it follows the same field order and stops
      /// at the first mismatch like the comparer overload, and it is the path taken by IEquatable
      /// and the object override.
      /// </summary>
      public bool Equals(global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity obj)
      {
        if (this == null)
        {
          return (global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity)obj == null;
        }

        if ((global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity)obj == null)
        {
          return false;
        }

        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(this.token, obj.token))
        {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(this.carrier, obj.carrier))
          {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(this.lot, obj.lot))
            {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(this.bucket, obj.bucket))
              {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<int>>(this.cycle, obj.cycle))
                {
                  return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(this.regime, obj.regime);
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }

      /// <summary>
      /// The type test rejects null and other types up front, and matching objects go through the
      /// IEquatable implementation above.
      /// </summary>
      public override bool Equals(object obj)
      {
        if (obj is global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity)
        {
          return ((global::System.IEquatable<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity>)this).Equals((global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity)obj);
        }

        return false;
      }
    }

    /// <summary>
    /// Wraps an int-to-string function and forwards each call to it with the same argument; it adds
    /// nothing beyond the wrapper type.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToTextFunction : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntToTextFunction(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(int value)
      {
        return this.Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Curried two-step function: the first call applies Outer to a string and wraps the resulting
    /// int-to-string function in IntToTextFunction. For example, Invoke("A") calls Outer once with
    /// "A", and each later Invoke(3) on the returned function reuses that result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CarrierCycleFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Outer;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CarrierCycleFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> outer)
      {
        this.Outer = outer;
      }

      /// <summary>
      /// Outer is called on every Invoke, and the result is not cached, so two calls with the same
      /// text each produce a new wrapper.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string text)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo = this.Outer.Invoke(text);
        return new global::Melronor.Codegen.QualityDppCorrelation.IntToTextFunction(clo);
      }
    }

    /// <summary>
    /// Stateless singleton, shared through Instance, that pulls the key out of a (key, index) pair.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ProductJoinKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey, int>, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey>
    {
      internal static readonly global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKeySelector Instance = new global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKeySelector();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ProductJoinKeySelector()
      {
      }

      /// <summary>
      /// Drops the index, so (k, 4) gives k; this reverses the pairing built by
      /// TupleKeyIndexFactory.
      /// </summary>
      public override global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey Invoke(global::System.Tuple<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey, int> tupledArg)
      {
        return tupledArg.Item1;
      }
    }

    /// <summary>
    /// Stateless singleton whose two-argument Invoke matches the (index, element) shape of an
    /// indexed map.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TupleKeyIndexFactory : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey, global::System.Tuple<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey, int>>
    {
      internal static readonly global::Melronor.Codegen.QualityDppCorrelation.TupleKeyIndexFactory Instance = new global::Melronor.Codegen.QualityDppCorrelation.TupleKeyIndexFactory();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TupleKeyIndexFactory()
      {
      }

      /// <summary>
      /// Takes the index first and the key second but stores the key first, so i = 2 with key k
      /// becomes (k, 2); the selectors above read Item1 on the assumption of that order.
      /// </summary>
      public override global::System.Tuple<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey, int> Invoke(int i, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey key)
      {
        return new global::System.Tuple<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey, int>(key, i);
      }
    }

    /// <summary>
    /// Generic form of ProductJoinKeySelector that works for any element type paired with an int.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TupleFirstSelector<T> : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<T, int>, T>
    {
      internal static readonly global::Melronor.Codegen.QualityDppCorrelation.TupleFirstSelector<T> Instance = new global::Melronor.Codegen.QualityDppCorrelation.TupleFirstSelector<T>();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TupleFirstSelector()
      {
      }

      public override T Invoke(global::System.Tuple<T, int> tupledArg)
      {
        return tupledArg.Item1;
      }
    }

    /// <summary>
    /// Identity function over an optional (value, index) pair, with one shared instance for each
    /// element type.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OptionPassThrough<T> : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<T, int>>, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<T, int>>>
    {
      internal static readonly global::Melronor.Codegen.QualityDppCorrelation.OptionPassThrough<T> Instance = new global::Melronor.Codegen.QualityDppCorrelation.OptionPassThrough<T>();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal OptionPassThrough()
      {
      }

      /// <summary>
      /// Returns its argument unchanged: None (null) stays None, and Some keeps the same tuple
      /// object.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<T, int>> Invoke(global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<T, int>> x)
      {
        return x;
      }
    }

    /// <summary>
    /// Combines a field selector with a position, turning an identity into an optional (value,
    /// index) pair.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedOptionSelector<T> : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<T, int>>>
    {
      /// <summary>
      /// The selector that reads one optional field from an identity, such as CycleSelector or
      /// CarrierSelector.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity, global::Microsoft.FSharp.Core.FSharpOption<T>> selector;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IndexedOptionSelector(global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity, global::Microsoft.FSharp.Core.FSharpOption<T>> selector)
      {
        this.selector = selector;
      }

      public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<T, int>> Invoke(int i, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity identity)
      {
        // With CycleSelector, the identity at index 3 whose cycle is Some 7 gives Some((7, 3)),
        // and one whose cycle is None gives None.
        global::Microsoft.FSharp.Core.FSharpOption<T> opt = this.selector.Invoke(identity);
        // F# represents None as null, so a null result means the field is absent and this position
        // produces None; only present values continue past this point to be unwrapped and paired
        // with i.
        if (opt != null)
        {
        }
        else
        {
          return null;
        }

        global::Microsoft.FSharp.Core.FSharpOption<T> some = opt;
        T key0 = some.Value;
        return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<T, int>>.Some(new global::System.Tuple<T, int>(key0, i));
      }
    }

    /// <summary>
    /// Stateless singleton that returns the identity's cycle option as stored; a null identity
    /// throws NullReferenceException on the field read.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CycleSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity, global::Microsoft.FSharp.Core.FSharpOption<int>>
    {
      internal static readonly global::Melronor.Codegen.QualityDppCorrelation.CycleSelector Instance = new global::Melronor.Codegen.QualityDppCorrelation.CycleSelector();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CycleSelector()
      {
      }

      public override global::Microsoft.FSharp.Core.FSharpOption<int> Invoke(global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity identity)
      {
        return identity.cycle;
      }
    }

    /// <summary>
    /// Stateless singleton that returns the carrier option as stored, None included.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CarrierSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
      internal static readonly global::Melronor.Codegen.QualityDppCorrelation.CarrierSelector Instance = new global::Melronor.Codegen.QualityDppCorrelation.CarrierSelector();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CarrierSelector()
      {
      }

      public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity identity)
      {
        return identity.carrier;
      }
    }

    /// <summary>
    /// Stateless singleton that returns the lot option as stored, None included.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LotSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
      internal static readonly global::Melronor.Codegen.QualityDppCorrelation.LotSelector Instance = new global::Melronor.Codegen.QualityDppCorrelation.LotSelector();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal LotSelector()
      {
      }

      public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity identity)
      {
        return identity.lot;
      }
    }

    /// <summary>
    /// Stateless singleton that returns the bucket option as stored, None included.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BucketSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
      internal static readonly global::Melronor.Codegen.QualityDppCorrelation.BucketSelector Instance = new global::Melronor.Codegen.QualityDppCorrelation.BucketSelector();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BucketSelector()
      {
      }

      public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity identity)
      {
        return identity.bucket;
      }
    }

    /// <summary>
    /// Captures everything ResolveIdentity needs, so a single position can be resolved through an
    /// int-to-key function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KeyResolver : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey>
    {
      /// <summary>
      /// Arrays are captured by reference, not copied, so any change to their elements after
      /// construction is visible to this resolver.
      /// </summary>
      public global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity[] identities;

      public global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey[] keys;

      /// <summary>
      /// F# map from a cycle value to a set of ints; F# maps are persistent, so this captured map
      /// never changes even if the caller later binds a new one.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpSet<int>> byCycle;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<int>> byCarrier;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<int>> byLot;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<int>> byBucket;

      /// <summary>
      /// Shared by reference; any element ResolveIdentity stores here is seen by every closure
      /// built over the same array, including an IndexedKeyResolver.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey>[] resolved;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal KeyResolver(global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity[] identities, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey[] keys, global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpSet<int>> byCycle, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<int>> byCarrier, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<int>> byLot, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<int>> byBucket, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey>[] resolved)
      {
        this.identities = identities;
        this.keys = keys;
        this.byCycle = byCycle;
        this.byCarrier = byCarrier;
        this.byLot = byLot;
        this.byBucket = byBucket;
        this.resolved = resolved;
      }

      /// <summary>
      /// Forwards the captured values and i to ResolveIdentity in a fixed argument order;
      /// IndexedKeyResolver makes the same call, so both must change together.
      /// </summary>
      public override global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey Invoke(int i)
      {
        return global::Melronor.Codegen.QualityDppCorrelation.ResolveIdentity(this.identities, this.keys, this.byCycle, this.byCarrier, this.byLot, this.byBucket, this.resolved, i);
      }
    }

    /// <summary>
    /// Tests whether candidate position j should win over this identity: its key must outrank
    /// ownKey and IdentitiesCompatible must accept the pair of identities.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RankedMatchPredicate : global::Microsoft.FSharp.Core.FSharpFunc<int, bool>
    {
      /// <summary>
      /// Indexed with the candidate position j, together with keys.
      /// </summary>
      public global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity[] identities;

      /// <summary>
      /// keys[j] and identities[j] are read with the same j, so the two arrays must line up
      /// position by position; a j outside either throws IndexOutOfRangeException.
      /// </summary>
      public global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey[] keys;

      /// <summary>
      /// The identity being matched; IdentitiesCompatible receives it first and the candidate
      /// second.
      /// </summary>
      public global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity identity;

      /// <summary>
      /// The key this identity already holds, used as the baseline that a candidate's rank must
      /// exceed.
      /// </summary>
      public global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey ownKey;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RankedMatchPredicate(global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity[] identities, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey[] keys, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity identity, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey ownKey)
      {
        this.identities = identities;
        this.keys = keys;
        this.identity = identity;
        this.ownKey = ownKey;
      }

      public override bool Invoke(int j)
      {
        // A candidate index j is dropped unless its key ranks strictly above this identity's own
        // key; equal rank never counts, so two identities with keys of the same rank cannot
        // displace each other. The rank test runs first, so IdentitiesCompatible is only called for higher-ranked
        // candidates.
        if (global::Melronor.Codegen.QualityDppCorrelation.productJoinRank(this.keys[j]) > global::Melronor.Codegen.QualityDppCorrelation.productJoinRank(this.ownKey))
        {
          return global::Melronor.Codegen.QualityDppCorrelation.IdentitiesCompatible(this.identity, this.identities[j]);
        }
        else
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Stateless singleton, shared through Instance, that merges two int sets.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SetUnion : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpSet<int>, global::Microsoft.FSharp.Collections.FSharpSet<int>, global::Microsoft.FSharp.Collections.FSharpSet<int>>
    {
      internal static readonly global::Melronor.Codegen.QualityDppCorrelation.SetUnion Instance = new global::Melronor.Codegen.QualityDppCorrelation.SetUnion();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SetUnion()
      {
      }

      /// <summary>
      /// F# sets are immutable, so this returns a new set and leaves both inputs unchanged;
      /// duplicates collapse, so {1, 2} and {2, 5} give {1, 2, 5}.
      /// </summary>
      public override global::Microsoft.FSharp.Collections.FSharpSet<int> Invoke(global::Microsoft.FSharp.Collections.FSharpSet<int> set1, global::Microsoft.FSharp.Collections.FSharpSet<int> set2)
      {
        return set1 + set2;
      }
    }

    /// <summary>
    /// Same rvelteria as KeyResolver, but with the signature of an indexed map over (index,
    /// identity). The identity argument is ignored, because ResolveIdentity reads identities[i]
    /// itself.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedKeyResolver : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey>
    {
      /// <summary>
      /// Holds the same seven values as KeyResolver, in the same order, and passes them to
      /// ResolveIdentity in the same way; keep the two in step when that call changes.
      /// </summary>
      public global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity[] identities;

      public global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey[] keys;

      public global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpSet<int>> byCycle;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<int>> byCarrier;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<int>> byLot;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<int>> byBucket;

      /// <summary>
      /// Captured by reference like the other arrays, so it is shared with any KeyResolver built
      /// over the same array.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey>[] resolved;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IndexedKeyResolver(global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity[] identities, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey[] keys, global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpSet<int>> byCycle, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<int>> byCarrier, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<int>> byLot, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpSet<int>> byBucket, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey>[] resolved)
      {
        this.identities = identities;
        this.keys = keys;
        this.byCycle = byCycle;
        this.byCarrier = byCarrier;
        this.byLot = byLot;
        this.byBucket = byBucket;
        this.resolved = resolved;
      }

      public override global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey Invoke(int i, global::Melronor.Codegen.QualityDppCorrelation.ProductJoinIdentity identity)
      {
        return global::Melronor.Codegen.QualityDppCorrelation.ResolveIdentity(this.identities, this.keys, this.byCycle, this.byCarrier, this.byLot, this.byBucket, this.resolved, i);
      }
    }

    /// <summary>
    /// Stateless singleton that turns a key into text through productJoinText, so it can be passed
    /// wherever an F# function from key to string is expected.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JoinKeyTextSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey, string>
    {
      internal static readonly global::Melronor.Codegen.QualityDppCorrelation.JoinKeyTextSelector Instance = new global::Melronor.Codegen.QualityDppCorrelation.JoinKeyTextSelector();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal JoinKeyTextSelector()
      {
      }

      public override string Invoke(global::Melronor.Codegen.QualityDppCorrelation.ProductJoinKey key)
      {
        return global::Melronor.Codegen.QualityDppCorrelation.productJoinText(key);
      }
    }

    [global::System.Serializable]
    internal sealed partial class StringFuncAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      /// <summary>
      /// The wrapped string-to-string function, hidden from debugger views.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
    }
  }
}
