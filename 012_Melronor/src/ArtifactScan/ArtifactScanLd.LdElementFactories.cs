/*
 * Defines the construction, case tests, display text and ordering for LdElement, a tagged union of
 * ladder-diagram elements whose integer Tag selects the case. The tags run LeftRail 0, RightRail
 * 1, InVar 2, OutVar 3, ContactNode 4, CoilNode 5, ConnectorNode 6, ContinuationNode 7 and
 * BlockNode 8. Each NewX factory builds the matching nested subclass, and each IsX property tests
 * Tag against that case's number. Both CompareTo overloads order elements first by case, then
 * field by field in a fixed sequence, with any null sorting before any non-null element. They
 * differ only in which comparer they pass to nested lists and kind values.
 */
namespace Melronor.ArtifactScan
{
  using System;
  using System.Diagnostics;
  using System.Runtime.CompilerServices;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;

  public static partial class ArtifactScanLd
  {
    internal abstract partial class LdElement : IEquatable<ArtifactScanLd.LdElement>, System.Collections.IStructuralEquatable, IComparable<ArtifactScanLd.LdElement>, System.IComparable, System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Hidden from debugger variable windows because it only re-reads Tag; equals true exactly
      /// when Tag is 1, which is the RightRail case the comparison casts to.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal bool IsRightRail
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 1;
        }
      }
      /// <summary>
      /// The union-case index 2 in the mapping attribute matches the Tag value that IsInVar tests,
      /// so the two must change together. The element holds only an id, a network ordinal and an
      /// expression string, and has no connection list.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      internal static LdElement NewInVar(int _localId, int _networkOrd, string _exprText)
      {
        return new LdElement.InVar(_localId, _networkOrd, _exprText);
      }

      /// <summary>
      /// True only for elements created through NewInVar, whose Tag is 2.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal bool IsInVar
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 2;
        }
      }
      /// <summary>
      /// OutVar is case 3: beyond the id and ordinal, it carries a target variable name and the
      /// list of incoming connections, and these are compared in that order.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      [DebuggerNonUserCode]
      internal static LdElement NewOutVar(
        int _localId, 
        int _networkOrd, 
        string _targetVar, 
        FSharpList<InConn> _conns
      )
      {
        return new LdElement.OutVar(
          _localId,
          _networkOrd,
          _targetVar,
          _conns
        );
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal bool IsOutVar
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 3;
        }
      }
      /// <summary>
      /// ContactNode is case 4. Comparison examines its arguments in the order they are given here:
      /// localId, networkOrd, negated, edge, varName and then conns.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
      [DebuggerNonUserCode]
      internal static LdElement NewContactNode(
        int _localId, 
        int _networkOrd, 
        bool _negated, 
        ContactEdgeKind _edge, 
        string _varName, 
        FSharpList<InConn> _conns
      )
      {
        return new LdElement.ContactNode(
          _localId,
          _networkOrd,
          _negated,
          _edge,
          _varName,
          _conns
        );
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal bool IsContactNode
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 4;
        }
      }
      /// <summary>
      /// CoilNode is case 5 and mirrors ContactNode, except that a CoilStorageKind replaces the
      /// edge kind in both the fields and the comparison order.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
      [DebuggerNonUserCode]
      internal static LdElement NewCoilNode(
        int _localId, 
        int _networkOrd, 
        bool _negated, 
        CoilStorageKind _storage, 
        string _varName, 
        FSharpList<InConn> _conns
      )
      {
        return new LdElement.CoilNode(
          _localId,
          _networkOrd,
          _negated,
          _storage,
          _varName,
          _conns
        );
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal bool IsCoilNode
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 5;
        }
      }
      /// <summary>
      /// ConnectorNode is case 6: it has a label name plus incoming connections, while
      /// ContinuationNode (case 7) has a label but no connection list.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
      [DebuggerNonUserCode]
      internal static LdElement NewConnectorNode(
        int _localId, 
        int _networkOrd, 
        string _labelName, 
        FSharpList<InConn> _conns
      )
      {
        return new LdElement.ConnectorNode(
          _localId,
          _networkOrd,
          _labelName,
          _conns
        );
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal bool IsConnectorNode
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 6;
        }
      }
      /// <summary>
      /// The only element cases without a connection list are ContinuationNode, InVar and LeftRail,
      /// the last of which compares on id and ordinal alone.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
      [DebuggerNonUserCode]
      internal static LdElement NewContinuationNode(
        int _localId, 
        int _networkOrd, 
        string _labelName
      )
      {
        return new LdElement.ContinuationNode(
          _localId,
          _networkOrd,
          _labelName
        );
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal bool IsContinuationNode
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 7;
        }
      }
      /// <summary>
      /// BlockNode is case 8. Each entry in the inputs list pairs a string with its own list of
      /// incoming connections, and the outputs are plain strings. The instance name is optional
      /// through FSharpOption.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
      [DebuggerNonUserCode]
      internal static LdElement NewBlockNode(
        int _localId, 
        int _networkOrd, 
        string _typeName, 
        FSharpOption<string> _instanceNameOpt, 
        FSharpList<Tuple<string, FSharpList<InConn>>> _inputs, 
        FSharpList<string> _outputs
      )
      {
        return new LdElement.BlockNode(
          _localId,
          _networkOrd,
          _typeName,
          _instanceNameOpt,
          _inputs,
          _outputs
        );
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal bool IsBlockNode
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 8;
        }
      }

      /// <summary>
      /// Every IsX property and both comparison switches branch on this value. LeftRail has no IsX
      /// property in this part and is reached through the switch's default branch.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      [DebuggerNonUserCode]
      internal int Tag
      {
        [DebuggerNonUserCode]
        get
        {
          return _tag;
        }
      }

      /// <summary>
      /// Builds the debugger display text with F# structured "%A" formatting using the "+0.8"
      /// flags. ToString below uses plain "%+A", so the two strings can differ.
      /// </summary>
      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<ArtifactScanLd.LdElement, string>>(
          new global::Microsoft.FSharp.Core.PrintfFormat<
            FSharpFunc<ArtifactScanLd.LdElement, string>,
            global::Microsoft.FSharp.Core.Unit,
            string,
            string,
            string
          >("%+0.8A")
        ).Invoke(this);
      }

      /// <summary>
      /// Formats the whole union value, case name and fields, through F# structured printing rather
      /// than any per-case code.
      /// </summary>
      public override string ToString()
      {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<ArtifactScanLd.LdElement, string>>(
          new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<ArtifactScanLd.LdElement, string>, global::Microsoft.FSharp.Core.Unit, string, string, ArtifactScanLd.LdElement>("%+A")
        ).Invoke(this);
      }
      /// <summary>
      /// Orders two elements using F#'s generic comparer for nested lists and kinds. A null element
      /// sorts before any non-null one, and two nulls are equal. Elements of different cases are
      /// ordered by tag, and within a case the fields are compared one at a time until one differs.
      /// </summary>
      public int CompareTo(LdElement obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // Both tags are read directly from the backing field, so a mismatch between cases is
            // decided before any cast to a case subclass is attempted.
            var tag = this._tag;
            var tag2 = obj._tag;
            if (tag == tag2)
            {
              // The default generic comparer is used for connection lists and kind values here.
              // The three-argument overload substitutes the caller's comparer at the same places.
              System.Collections.IComparer comparer = LanguagePrimitives.GenericComparer;
              int num;
              int left;
              int right;
              switch (Tag)
              {
                case 1:
                {
                  var rail = (RightRail)this;
                  var rail2 = (RightRail)obj;
                  left = rail._localId;
                  right = rail2._localId;
                  // Writing the comparison as (left > right) - (left < right) gives exactly -1, 0
                  // or 1 and cannot overflow. For example, left = int.MinValue and right = 1
                  // yields 0 - 1 = -1, whereas left - right would wrap around to a large positive
                  // number.
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = rail._networkOrd;
                  right = rail2._networkOrd;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  // F# list comparison goes element by element, and when one list is a prefix of
                  // the other, the shorter list sorts first.
                  return rail._conns.CompareTo(rail2._conns, comparer);
                }
                case 2:
                {
                  var inVar = (InVar)this;
                  var inVar2 = (InVar)obj;
                  left = inVar._localId;
                  right = inVar2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = inVar._networkOrd;
                  right = inVar2._networkOrd;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  // CompareOrdinal compares UTF-16 code units and ignores culture, so "B" (66)
                  // sorts before "a" (97).
                  return string.CompareOrdinal(inVar._exprText, inVar2._exprText);
                }
                case 3:
                  // The OutVar and ConnectorNode cases hand the whole comparison to helper
                  // methods, which receive both elements and a null third argument. The
                  // three-argument overload compares these same cases inline.
                  return CompareOutVar(this, obj, null);
                case 4:
                {
                  var contactNode = (ContactNode)this;
                  var contactNode2 = (ContactNode)obj;
                  left = contactNode._localId;
                  right = contactNode2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = contactNode._networkOrd;
                  right = contactNode2._networkOrd;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  // Subtracting the bool-as-int values makes a non-negated element sort before a
                  // negated one. For example, false versus true gives 0 - 1 = -1.
                  num = (contactNode._negated ? 1 : 0) - (contactNode2._negated ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  // The edge kind is compared through its structural CompareTo using the generic
                  // comparer, so its ordering is defined by that type, not here.
                  num = contactNode._edge.CompareTo(contactNode2._edge, comparer);
                  if (num != 0)
                  {
                    return num;
                  }
                  num = string.CompareOrdinal(contactNode._varName, contactNode2._varName);
                  if (num != 0)
                  {
                    return num;
                  }
                  return contactNode._conns.CompareTo(contactNode2._conns, comparer);
                }
                case 5:
                {
                  var coilNode = (CoilNode)this;
                  var coilNode2 = (CoilNode)obj;
                  left = coilNode._localId;
                  right = coilNode2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = coilNode._networkOrd;
                  right = coilNode2._networkOrd;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  num = (coilNode._negated ? 1 : 0) - (coilNode2._negated ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  // Storage kind is compared in the position the contact case uses for edge kind,
                  // after negation and before the variable name.
                  num = coilNode._storage.CompareTo(coilNode2._storage, comparer);
                  if (num != 0)
                  {
                    return num;
                  }
                  num = string.CompareOrdinal(coilNode._varName, coilNode2._varName);
                  if (num != 0)
                  {
                    return num;
                  }
                  return coilNode._conns.CompareTo(coilNode2._conns, comparer);
                }
                case 6:
                  return CompareConnectorNode(this, obj, null);
                case 7:
                {
                  var continuationNode = (ContinuationNode)this;
                  var continuationNode2 = (ContinuationNode)obj;
                  left = continuationNode._localId;
                  right = continuationNode2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = continuationNode._networkOrd;
                  right = continuationNode2._networkOrd;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  return string.CompareOrdinal(continuationNode._labelName, continuationNode2._labelName);
                }
                case 8:
                {
                  var blockNode = (BlockNode)this;
                  var blockNode2 = (BlockNode)obj;
                  left = blockNode._localId;
                  right = blockNode2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  // Only localId is compared inline for blocks. Every further tie-break, including
                  // any on networkOrd, is left to CompareBlockNode.
                  return CompareBlockNode(blockNode, blockNode2, null);
                }
                // Any tag not listed above falls here and is treated as LeftRail. Its comparison
                // ends after localId and networkOrd because the comparison reads no other fields
                // for this case.
                default:
                {
                  var leftRail = (LeftRail)this;
                  var leftRail2 = (LeftRail)obj;
                  left = leftRail._localId;
                  right = leftRail2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = leftRail._networkOrd;
                  right = leftRail2._networkOrd;
                  return ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                }
              }
            }
            // When the cases differ, the sign of the tag difference alone decides the order. For
            // example, an InVar (2) compared with a CoilNode (5) returns -3, so every InVar sorts
            // before every coil.
            return this._tag - tag2;
          }
          // A non-null element sorts after null.
          return 1;
        }
        if (obj != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Casts and forwards to the typed overload. A null argument passes through and yields 1,
      /// while an object that is not an LdElement makes the cast throw InvalidCastException.
      /// </summary>
      public int CompareTo(
        object obj
      )
      {
        return CompareTo((LdElement)obj);
      }
      /// <summary>
      /// Structural comparison entry point. It follows the same case and field order as the typed
      /// CompareTo, but passes the supplied comparer to connection lists, edge and storage kinds,
      /// and the block helper, so callers control how nested values are ordered.
      /// </summary>
      public int CompareTo(
        object obj, 
        System.Collections.IComparer comp
      )
      {
        // The cast happens before any null check, so a non-LdElement argument throws here instead
        // of producing an ordering.
        ArtifactScanLd.LdElement other = (LdElement)obj;
        if (this != null)
        {
          if ((LdElement)obj != null)
          {
            // Cases are detected by tag before casting, which keeps the case-specific casts below
            // valid.
            var tag = this._tag;
            var tag2 = other._tag;
            if (tag == tag2)
            {
              int num;
              int left;
              int right;
              switch (Tag)
              {
                case 1:
                {
                  var rightRail = (RightRail)this;
                  var rightRail2 = (RightRail)other;
                  left = rightRail._localId;
                  right = rightRail2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = rightRail._networkOrd;
                  right = rightRail2._networkOrd;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  // The caller's comparer orders the individual connection entries. The list
                  // itself is still compared lexicographically with the shorter prefix first.
                  return rightRail._conns.CompareTo(rightRail2._conns, comp);
                }
                case 2:
                {
                  var inVar = (InVar)this;
                  var inVar2 = (InVar)other;
                  left = inVar._localId;
                  right = inVar2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = inVar._networkOrd;
                  right = inVar2._networkOrd;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  return string.CompareOrdinal(inVar._exprText, inVar2._exprText);
                }
                case 3:
                {
                  var outVar = (OutVar)this;
                  var outVar2 = (OutVar)other;
                  left = outVar._localId;
                  right = outVar2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = outVar._networkOrd;
                  right = outVar2._networkOrd;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  num = string.CompareOrdinal(outVar._targetVar, outVar2._targetVar);
                  if (num != 0)
                  {
                    return num;
                  }
                  return outVar._conns.CompareTo(outVar2._conns, comp);
                }
                case 4:
                {
                  var contactNode = (ContactNode)this;
                  var contactNode2 = (ContactNode)other;
                  left = contactNode._localId;
                  right = contactNode2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = contactNode._networkOrd;
                  right = contactNode2._networkOrd;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  num = (contactNode._negated ? 1 : 0) - (contactNode2._negated ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  // Unlike the typed overload, the edge kind here is ordered with the caller's
                  // comparer.
                  num = contactNode._edge.CompareTo(contactNode2._edge, comp);
                  if (num != 0)
                  {
                    return num;
                  }
                  num = string.CompareOrdinal(contactNode._varName, contactNode2._varName);
                  if (num != 0)
                  {
                    return num;
                  }
                  return contactNode._conns.CompareTo(contactNode2._conns, comp);
                }
                case 5:
                {
                  var coilNode = (CoilNode)this;
                  var coilNode2 = (CoilNode)other;
                  left = coilNode._localId;
                  right = coilNode2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = coilNode._networkOrd;
                  right = coilNode2._networkOrd;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  num = (coilNode._negated ? 1 : 0) - (coilNode2._negated ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  num = coilNode._storage.CompareTo(coilNode2._storage, comp);
                  if (num != 0)
                  {
                    return num;
                  }
                  num = string.CompareOrdinal(coilNode._varName, coilNode2._varName);
                  if (num != 0)
                  {
                    return num;
                  }
                  return coilNode._conns.CompareTo(coilNode2._conns, comp);
                }
                // ConnectorNode is compared inline here as well: id, ordinal, label name by
                // ordinal comparison, then its connections using comp.
                case 6:
                {
                  var connectorNode = (ConnectorNode)this;
                  var connectorNode2 = (ConnectorNode)other;
                  left = connectorNode._localId;
                  right = connectorNode2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = connectorNode._networkOrd;
                  right = connectorNode2._networkOrd;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  num = string.CompareOrdinal(connectorNode._labelName, connectorNode2._labelName);
                  if (num != 0)
                  {
                    return num;
                  }
                  return connectorNode._conns.CompareTo(connectorNode2._conns, comp);
                }
                case 7:
                {
                  var continuationNode = (ContinuationNode)this;
                  var continuationNode2 = (ContinuationNode)other;
                  left = continuationNode._localId;
                  right = continuationNode2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = continuationNode._networkOrd;
                  right = continuationNode2._networkOrd;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  // Continuations end on their label because they carry no connection list.
                  return string.CompareOrdinal(continuationNode._labelName, continuationNode2._labelName);
                }
                case 8:
                {
                  var blockNode = (BlockNode)this;
                  var blockNode2 = (BlockNode)other;
                  left = blockNode._localId;
                  right = blockNode2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  // After the id comparison, block comparison continues in a helper that receives
                  // the caller's comparer first.
                  return CompareBlockNodeWithComparer(comp, blockNode, blockNode2, null);
                }
                // Same LeftRail handling as in the typed overload: only the id and ordinal are
                // compared, and no comparer is involved.
                default:
                {
                  var leftRail = (LeftRail)this;
                  var leftRail2 = (LeftRail)other;
                  left = leftRail._localId;
                  right = leftRail2._localId;
                  num = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                  if (num != 0)
                  {
                    return num;
                  }
                  left = leftRail._networkOrd;
                  right = leftRail2._networkOrd;
                  return ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
                }
              }
            }
            // Different cases are ordered by the tag difference, exactly as in the typed overload,
            // so both overloads agree on how cases are ordered.
            return this._tag - tag2;
          }
          return 1;
        }
        // A null receiver sorts before a non-null argument and equals a null one, matching the
        // typed overload.
        if ((LdElement)obj != null)
        {
          return -1;
        }
        return 0;
      }
    }
  }
}
