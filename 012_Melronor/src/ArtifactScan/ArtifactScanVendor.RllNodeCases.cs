/*
 * Turns dictionary-shaped entries into immutable F# maps, exposes parseTiaFlgNet as an F# function
 * object, and defines RllNode, a two-case tree of instruction and branch nodes with structural
 * equality, ordering and hashing. EntryMapper keeps each entry's key and string and rebuilds both
 * dictionaries as maps: PairToTupleMapper handles the scalar dictionary and InstanceMapConverter
 * handles the nested one. RllNode's RInstr case holds an op string with string arguments, and its
 * RBranch case holds lists of node lists, so trees can nest to any depth. Ordering puts every
 * RInstr before every RBranch, then compares fields in declaration order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.ArtifactScan
{
  public static partial class ArtifactScanVendor
  {
    [Serializable]
    internal sealed partial class EntryMapper : FSharpFunc<KeyValuePair<string, Tuple<string, Dictionary<string, ScalarValue>, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>>>>, Tuple<string, Tuple<string, FSharpMap<string, ScalarValue>, FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>>>>
    {
      /// <summary>
      /// Builds a key paired with a triple (string, scalar map, nested map). F# maps keep their
      /// keys in sorted order, so the output enumerates in key order, not the dictionaries'
      /// insertion order. Dictionary keys are already unique, so OfSeq never has to resolve
      /// duplicates.
      /// </summary>
      public override Tuple<string, Tuple<string, FSharpMap<string, ScalarValue>, FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>>> Invoke(KeyValuePair<string, Tuple<string, Dictionary<string, ScalarValue>, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>>>> kv)
      {
        Tuple<string, Dictionary<string, ScalarValue>, Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>>> value = kv.Value;
        Dictionary<string, ScalarValue> item = value.Item2;
        Dictionary<string, Tuple<string, Dictionary<string, ScalarValue>>> item2 = value.Item3;
        string item3 = value.Item1;
        // MapModule.OfSeq needs tuples, not KeyValuePairs, so each pair is first turned into a
        // (key, value) tuple.
        FSharpMap<string, ScalarValue> item4 = MapModule.OfSeq<string, ScalarValue>(SeqModule.Map<KeyValuePair<string, ScalarValue>, Tuple<string, ScalarValue>>(PairToTupleMapper.Instance, (IEnumerable<KeyValuePair<string, ScalarValue>>)item));
        // Each nested entry goes through InstanceMapConverter, which by its type yields a key with
        // a (string, scalar map) pair, before the outer map is built.
        FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>> item5 = MapModule.OfSeq<string, Tuple<string, FSharpMap<string, ScalarValue>>>(SeqModule.Map<KeyValuePair<string, Tuple<string, Dictionary<string, ScalarValue>>>, Tuple<string, Tuple<string, FSharpMap<string, ScalarValue>>>>(InstanceMapConverter.Instance, (IEnumerable<KeyValuePair<string, Tuple<string, Dictionary<string, ScalarValue>>>>)item2));
        // The input key passes through unchanged, so a caller can rebuild a map keyed the same way
        // as the source dictionary.
        return new Tuple<string, Tuple<string, FSharpMap<string, ScalarValue>, FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>>>(kv.Key, new Tuple<string, FSharpMap<string, ScalarValue>, FSharpMap<string, Tuple<string, FSharpMap<string, ScalarValue>>>>(item3, item4, item5));
      }

      /// <summary>
      /// The class has no fields, so one shared instance can be reused for every mapping call.
      /// </summary>
      internal static readonly EntryMapper Instance = new EntryMapper();
    }

    [Serializable]
    internal sealed class PairToTupleMapper : FSharpFunc<KeyValuePair<string, ScalarValue>, Tuple<string, ScalarValue>>
    {
      [DebuggerNonUserCode]
      internal PairToTupleMapper()
      {
      }

      public override Tuple<string, ScalarValue> Invoke(KeyValuePair<string, ScalarValue> kv)
      {
        // Copies the key and value unchanged into a tuple, the pair form MapModule.OfSeq takes.
        return new Tuple<string, ScalarValue>(kv.Key, kv.Value);
      }

      internal static readonly PairToTupleMapper Instance = new PairToTupleMapper();
    }

    [Serializable]
    internal sealed class FlgNetParser : FSharpFunc<XElement, TiaFlgNetUnit>
    {
      [DebuggerNonUserCode]
      internal FlgNetParser()
      {
      }

      public override TiaFlgNetUnit Invoke(XElement flgEl)
      {
        // Forwards to parseTiaFlgNet, which lets that parser be passed where F# collection
        // functions expect an FSharpFunc over XElement.
        return parseTiaFlgNet(flgEl);
      }

      internal static readonly FlgNetParser Instance = new FlgNetParser();
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    internal abstract class RllNode : IEquatable<RllNode>, IStructuralEquatable, IComparable<RllNode>, IComparable, IStructuralComparable
    {
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(RInstrDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class RInstr : RllNode
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _op;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> _args;

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        internal string op
        {
          [DebuggerNonUserCode]
          get
          {
            return _op;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        [DebuggerNonUserCode]
        internal FSharpList<string> args
        {
          [DebuggerNonUserCode]
          get
          {
            return _args;
          }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RllNode))]
        [DebuggerNonUserCode]
        internal RInstr(string _op, FSharpList<string> _args)
        {
          this._op = _op;
          this._args = _args;
        }
      }

      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(RBranchDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class RBranch : RllNode
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<FSharpList<RllNode>> _branches;

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        internal FSharpList<FSharpList<RllNode>> branches
        {
          [DebuggerNonUserCode]
          get
          {
            return _branches;
          }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RllNode))]
        [DebuggerNonUserCode]
        internal RBranch(FSharpList<FSharpList<RllNode>> _branches)
        {
          this._branches = _branches;
        }
      }

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RllNode))]
      [DebuggerNonUserCode]
      internal RllNode()
      {
      }

      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      internal static RllNode NewRInstr(string _op, FSharpList<string> _args)
      {
        return new RInstr(_op, _args);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsRInstr
      {
        [DebuggerNonUserCode]
        get
        {
          return this is RInstr;
        }
      }

      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      internal static RllNode NewRBranch(FSharpList<FSharpList<RllNode>> _branches)
      {
        return new RBranch(_branches);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsRBranch
      {
        [DebuggerNonUserCode]
        get
        {
          return this is RBranch;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int Tag
      {
        [DebuggerNonUserCode]
        get
        {
          int result;
          // Any node that is not an RBranch reports tag 0, so the two cases must stay the only
          // subclasses for Tag to mean anything.
          if (this is RBranch)
          {
            result = 1;
          }
          else
          {
            result = 0;
          }
          return result;
        }
      }

      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        // Debugger text built with F# structured formatting of this node, so nested branches show
        // as a tree.
        return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<RllNode, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<RllNode, string>, Unit, string, string, string>("%+0.8A")).@Invoke(this);
      }

      public override string ToString()
      {
        // Uses the same %A structured printing, so the string includes case names and nested
        // lists.
        return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<RllNode, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<RllNode, string>, Unit, string, string, RllNode>("%+A")).@Invoke(this);
      }

      /// <summary>
      /// Null ordering: a null node sorts below any non-null one, and two nulls are equal. Between
      /// different cases the result is the tag difference. For the same case, an RInstr compares
      /// op, then args, and an RBranch compares its branch lists element by element.
      /// </summary>
      public int CompareTo(RllNode obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            RllNode rllNode = this;
            int tag;
            if (rllNode is RBranch)
            {
              tag = 1;
            }
            else
            {
              tag = 0;
            }
            int tag2 = obj.Tag;
            if (tag == tag2)
            {
              RInstr rInstr = this as RInstr;
              if (rInstr != null)
              {
                RInstr rInstr2 = (RInstr)obj;
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                // Ordinal comparison works on UTF-16 code units, so "B" sorts before "a". The
                // value returned is a difference, not just -1 or 1, so callers should test only
                // its sign.
                int num = string.CompareOrdinal(rInstr._op, rInstr2._op);
                if (num < 0)
                {
                  return num;
                }
                if (num > 0)
                {
                  return num;
                }
                IComparer genericComparer2 = LanguagePrimitives.GenericComparer;
                FSharpList<string> args = rInstr._args;
                FSharpList<string> args2 = rInstr2._args;
                // F# list comparison is lexicographic: the first unequal element decides, and
                // otherwise the shorter list sorts first.
                return args.CompareTo(args2, genericComparer2);
              }
              RBranch rBranch = (RBranch)this;
              RBranch rBranch2 = (RBranch)obj;
              IComparer genericComparer3 = LanguagePrimitives.GenericComparer;
              FSharpList<FSharpList<RllNode>> branches = rBranch._branches;
              FSharpList<FSharpList<RllNode>> branches2 = rBranch2._branches;
              return branches.CompareTo(branches2, genericComparer3);
            }
            // Example: an RInstr (tag 0) compared with an RBranch (tag 1) gives 0 - 1 = -1, so
            // instructions sort first.
            return tag - tag2;
          }
          return 1;
        }
        if (obj != null)
        {
          return -1;
        }
        return 0;
      }

      public int CompareTo(object obj)
      {
        // The cast throws InvalidCastException when obj is not an RllNode; a null obj passes
        // through to the null-ordering rules.
        return CompareTo((RllNode)obj);
      }

      /// <summary>
      /// Same ordering as CompareTo(RllNode), but comp is handed to the list comparisons. The op is
      /// still compared ordinally whatever comparer is passed.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        RllNode rllNode = (RllNode)obj;
        if (this != null)
        {
          if (rllNode != null)
          {
            RllNode rllNode2 = this;
            int tag;
            if (rllNode2 is RBranch)
            {
              tag = 1;
            }
            else
            {
              tag = 0;
            }
            int tag2 = rllNode.Tag;
            if (tag == tag2)
            {
              RInstr rInstr = this as RInstr;
              if (rInstr != null)
              {
                RInstr rInstr2 = (RInstr)rllNode;
                int num = string.CompareOrdinal(rInstr._op, rInstr2._op);
                if (num < 0)
                {
                  return num;
                }
                if (num > 0)
                {
                  return num;
                }
                FSharpList<string> args = rInstr._args;
                FSharpList<string> args2 = rInstr2._args;
                return args.CompareTo(args2, comp);
              }
              RBranch rBranch = (RBranch)this;
              RBranch rBranch2 = (RBranch)rllNode;
              FSharpList<FSharpList<RllNode>> branches = rBranch._branches;
              FSharpList<FSharpList<RllNode>> branches2 = rBranch2._branches;
              return branches.CompareTo(branches2, comp);
            }
            return tag - tag2;
          }
          return 1;
        }
        if (rllNode != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Starts from the case number and folds each field in, one field at a time, by adding a
      /// fixed constant to that field's hash plus the running hash shifted left 6 and right 2.
      /// Example for RBranch: the start of 1 gives (1 &lt;&lt; 6) + (1 &gt;&gt; 2) = 64, so the
      /// result is the constant + branchesHash + 64.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int hash = 0;
          RInstr rInstr = this as RInstr;
          if (rInstr != null)
          {
            hash = 0;
            // Args are folded first from a start of 0, which gives shift terms of 0; the op is
            // folded in afterwards.
            hash = -1640531527 + (rInstr._args.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            // The op hash comes from string.GetHashCode rather than comp, and a null op counts as
            // 0.
            hash = -1640531527 + (((rInstr._op != null) ? rInstr._op.GetHashCode() : 0) + ((hash << 6) + (hash >> 2)));
          }
          else
          {
            RBranch rBranch = (RBranch)this;
            hash = 1;
            hash = -1640531527 + (rBranch._branches.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
          }
          return hash;
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        // Routes through the comparer-based overload, so equal nodes hash the same as long as both
        // walk the same fields.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Nodes match only when their tags match and every field matches: the op by ordinal string
      /// equality and the lists through comp. Two nulls count as equal; a null and a non-null do
      /// not.
      /// </summary>
      internal bool Equals(RllNode obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            RllNode rllNode = this;
            int tag;
            if (rllNode is RBranch)
            {
              tag = 1;
            }
            else
            {
              tag = 0;
            }
            int tag2 = obj.Tag;
            if (tag == tag2)
            {
              RInstr rInstr = this as RInstr;
              if (rInstr != null)
              {
                RInstr rInstr2 = (RInstr)obj;
                if (string.Equals(rInstr._op, rInstr2._op))
                {
                  FSharpList<string> args = rInstr._args;
                  FSharpList<string> args2 = rInstr2._args;
                  return args.Equals(args2, comp);
                }
                return false;
              }
              RBranch rBranch = (RBranch)this;
              RBranch rBranch2 = (RBranch)obj;
              FSharpList<FSharpList<RllNode>> branches = rBranch._branches;
              FSharpList<FSharpList<RllNode>> branches2 = rBranch2._branches;
              return branches.Equals(branches2, comp);
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        RllNode obj2 = this;
        // Any argument that is not an RllNode, null included, gives false rather than an
        // exception.
        RllNode rllNode = obj as RllNode;
        if (rllNode != null)
        {
          return obj2.Equals(rllNode, comp);
        }
        return false;
      }

      /// <summary>
      /// Same field walk as the comparer overload, but the lists are compared with F# generic
      /// equality. That comparison recurses into nested nodes through their own Equals.
      /// </summary>
      public bool Equals(RllNode obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            RllNode rllNode = this;
            int tag;
            if (rllNode is RBranch)
            {
              tag = 1;
            }
            else
            {
              tag = 0;
            }
            int tag2 = obj.Tag;
            if (tag == tag2)
            {
              RInstr rInstr = this as RInstr;
              if (rInstr != null)
              {
                RInstr rInstr2 = (RInstr)obj;
                if (string.Equals(rInstr._op, rInstr2._op))
                {
                  return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(rInstr._args, rInstr2._args);
                }
                return false;
              }
              RBranch rBranch = (RBranch)this;
              RBranch rBranch2 = (RBranch)obj;
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(rBranch._branches, rBranch2._branches);
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      public sealed override bool Equals(object obj)
      {
        RllNode obj2 = this;
        // The typed overload handles the actual comparison; a non-RllNode or null argument gives
        // false.
        RllNode rllNode = obj as RllNode;
        if (rllNode != null)
        {
          return obj2.Equals(rllNode);
        }
        return false;
      }

      [SpecialName]
      internal class RInstrDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal RInstr _obj;

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public string op
        {
          [DebuggerNonUserCode]
          get
          {
            return _obj._op;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        [DebuggerNonUserCode]
        public FSharpList<string> args
        {
          [DebuggerNonUserCode]
          get
          {
            return _obj._args;
          }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RllNode))]
        [DebuggerNonUserCode]
        public RInstrDebugView(RInstr obj)
        {
          _obj = obj;
        }
      }

      [SpecialName]
      internal class RBranchDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal RBranch _obj;

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public FSharpList<FSharpList<RllNode>> branches
        {
          [DebuggerNonUserCode]
          get
          {
            return _obj._branches;
          }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RllNode))]
        [DebuggerNonUserCode]
        public RBranchDebugView(RBranch obj)
        {
          _obj = obj;
        }
      }
    }
  }
}
