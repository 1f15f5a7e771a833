/*
 * Defines two F# record types: CallCaptureIssue, which holds a code, a message and an optional
 * CallSourceSpan, and CallStructureCapture, which groups four strings with lists of
 * CallNodeSource, CallEdgeSource and CallCaptureIssue values. Each record exposes read-only
 * properties over internal fields that its constructor fills. Equality, hashing and ordering are
 * structural. Fields are compared in declaration order, with strings compared ordinally and option
 * and list fields compared through F# generic comparison. Because of this, comparing two captures
 * reaches down into each contained issue's own CompareTo. Hash codes combine the fields in reverse
 * order with a shift-and-add step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
  /// <summary>
  /// Record holding a code string, a message string and an optional CallSourceSpan. Its members
  /// give it structural equality, hashing and ordering over those three fields, in that order.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class CallCaptureIssue : IEquatable<CallCaptureIssue>, IStructuralEquatable, IComparable<CallCaptureIssue>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Backing fields for the read-only properties below. In this file they are written only by the
    /// constructor, and they are hidden from the debugger's field view.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string code;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string message;

    /// <summary>
    /// None is accepted here, because equality, hashing and ordering reach the span only through
    /// the F# generic intrinsics and never call members on it directly.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<CallSourceSpan> span;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Code
    {
      [DebuggerNonUserCode]
      get
      {
        return this.code;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Message
    {
      [DebuggerNonUserCode]
      get
      {
        return this.message;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpOption<CallSourceSpan> Span
    {
      [DebuggerNonUserCode]
      get
      {
        return this.span;
      }
    }

    /// <summary>
    /// Stores the arguments as given, without checks, so null strings are kept. Ordering then
    /// places a null code or message before any non-null one through string.CompareOrdinal, and
    /// hashing counts it as 0.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CallCaptureIssue))]
    public CallCaptureIssue(string code, string message, FSharpOption<CallSourceSpan> span)
    {
      this.code = code;
      this.message = message;
      this.span = span;
    }

    /// <summary>
    /// Formats the whole record with the F# %+A pattern, which prints field names next to their
    /// values, so the resulting text also depends on how CallSourceSpan prints.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CallCaptureIssue, string>, Unit, string, string, CallCaptureIssue>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by code, then message, then span, and stops at the first field that differs. For
    /// example, code "A1" against "B1" returns a negative value without either message being read.
    /// A null argument sorts before this instance, so the result is 1.
    /// </summary>
    public int CompareTo(CallCaptureIssue obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // Ordinal comparison works on UTF-16 code units, so "a" (97) sorts after "Z" (90) and
          // the result never depends on the current culture.
          int codeResult = string.CompareOrdinal(this.code, obj.code);
          if (codeResult < 0)
          {
            return codeResult;
          }
          if (codeResult > 0)
          {
            return codeResult;
          }
          // Reached only when the two codes are ordinally identical.
          int messageResult = string.CompareOrdinal(this.message, obj.message);
          if (messageResult < 0)
          {
            return messageResult;
          }
          if (messageResult > 0)
          {
            return messageResult;
          }
          // The span is compared last with F# generic comparison, which orders None before any
          // Some value.
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<CallSourceSpan>>(LanguagePrimitives.GenericComparer, this.span, obj.span);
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
    /// The explicit cast means a non-null argument of another type throws InvalidCastException
    /// instead of returning a value. Null passes the cast and compares as smaller, giving 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((CallCaptureIssue)obj);
    }

    /// <summary>
    /// Uses the same field order as CompareTo(CallCaptureIssue), but the span comparison uses the
    /// caller's comparer. This is how an enclosing list or record passes its comparer down to the
    /// issue.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      CallCaptureIssue callCaptureIssue = (CallCaptureIssue)obj;
      if (this != null)
      {
        if ((CallCaptureIssue)obj != null)
        {
          int codeResult = string.CompareOrdinal(this.code, callCaptureIssue.code);
          if (codeResult < 0)
          {
            return codeResult;
          }
          if (codeResult > 0)
          {
            return codeResult;
          }
          int messageResult = string.CompareOrdinal(this.message, callCaptureIssue.message);
          if (messageResult < 0)
          {
            return messageResult;
          }
          if (messageResult > 0)
          {
            return messageResult;
          }
          return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<CallSourceSpan>>(comp, this.span, callCaptureIssue.span);
        }
        return 1;
      }
      if ((CallCaptureIssue)obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Combines the three fields in reverse declaration order. Each step adds the constant, the
    /// field's hash and (hash &lt;&lt; 6) + (hash &gt;&gt; 2) of the running value. Starting from
    /// 0, the first step yields the constant plus the span hash. A running value of 4 would add 256
    /// + 1 = 257 in the next step. Only the span hash uses comp; the strings use their own
    /// GetHashCode.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int hash = 0;
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<CallSourceSpan>>(comp, this.span) + ((hash << 6) + (hash >> 2)));
        int messageSeed = -1640531527;
        string text = this.message;
        int messageHash;
        // A null message contributes 0 instead of throwing.
        if (text == null)
        {
          messageHash = 0;
        }
        else
        {
          messageHash = ((object)text).GetHashCode();
        }
        hash = messageSeed + (messageHash + ((hash << 6) + (hash >> 2)));
        int codeSeed = -1640531527;
        text = this.code;
        int codeHash;
        if (text == null)
        {
          codeHash = 0;
        }
        else
        {
          codeHash = ((object)text).GetHashCode();
        }
        // The code hash goes in last, so it enters the result without being shifted, while the
        // earlier fields have been shifted once or twice.
        hash = codeSeed + (codeHash + ((hash << 6) + (hash >> 2)));
        return hash;
      }
      return 0;
    }

    /// <summary>
    /// Used by dictionaries and sets through object.GetHashCode; it passes the F# generic equality
    /// comparer into the structural overload.
    /// </summary>
    public override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Returns true only when code and message match ordinally and the spans are equal under comp.
    /// A null argument gives false. Because string.Equals is ordinal, a true result here means the
    /// string steps of CompareTo also return 0.
    /// </summary>
    public bool Equals(CallCaptureIssue obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.code, obj.code))
          {
            if (string.Equals(this.message, obj.message))
            {
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<CallSourceSpan>>(comp, this.span, obj.span);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Uses an as-cast, so null or another type yields false rather than throwing, unlike
    /// CompareTo(object, IComparer).
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      CallCaptureIssue callCaptureIssue = obj as CallCaptureIssue;
      if (callCaptureIssue != null)
      {
        return this.Equals(callCaptureIssue, comp);
      }
      return false;
    }

    /// <summary>
    /// Makes the same checks as the comparer overload, but compares the span with F# generic
    /// equality in its equivalence-relation form rather than with a caller-supplied comparer.
    /// </summary>
    public bool Equals(CallCaptureIssue obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.code, obj.code))
          {
            if (string.Equals(this.message, obj.message))
            {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<CallSourceSpan>>(this.span, obj.span);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// The object.Equals override goes through the typed Equals, so it agrees with the IEquatable
    /// implementation that collections use.
    /// </summary>
    public override bool Equals(object obj)
    {
      CallCaptureIssue callCaptureIssue = obj as CallCaptureIssue;
      if (callCaptureIssue != null)
      {
        return this.Equals(callCaptureIssue);
      }
      return false;
    }
  }

  /// <summary>
  /// Record grouping four strings (profile, status, rawSourceSha256 and keyKind) with lists of
  /// nodes, edges and issues. Its equality, hashing and ordering walk these seven fields in that
  /// order.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class CallStructureCapture : IEquatable<CallStructureCapture>, IStructuralEquatable, IComparable<CallStructureCapture>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Backing fields for the read-only properties. A null string field is handled by ordinal
    /// comparison and a zero hash. The three list fields have CompareTo, GetHashCode and
    /// comparer-based Equals called on them directly, so a null list throws NullReferenceException
    /// in those members.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string profile;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string status;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string rawSourceSha256;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string keyKind;

    /// <summary>
    /// An F# list with no items is empty rather than null. In ordering, an empty list comes before
    /// any non-empty one.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<CallNodeSource> nodes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<CallEdgeSource> edges;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<CallCaptureIssue> issues;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Profile
    {
      [DebuggerNonUserCode]
      get
      {
        return this.profile;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Status
    {
      [DebuggerNonUserCode]
      get
      {
        return this.status;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string RawSourceSha256
    {
      [DebuggerNonUserCode]
      get
      {
        return this.rawSourceSha256;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string KeyKind
    {
      [DebuggerNonUserCode]
      get
      {
        return this.keyKind;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpList<CallNodeSource> Nodes
    {
      [DebuggerNonUserCode]
      get
      {
        return this.nodes;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpList<CallEdgeSource> Edges
    {
      [DebuggerNonUserCode]
      get
      {
        return this.edges;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpList<CallCaptureIssue> Issues
    {
      [DebuggerNonUserCode]
      get
      {
        return this.issues;
      }
    }

    /// <summary>
    /// Keeps references to all seven arguments as given; the lists are neither copied nor
    /// validated.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CallStructureCapture))]
    public CallStructureCapture(string profile, string status, string rawSourceSha256, string keyKind, FSharpList<CallNodeSource> nodes, FSharpList<CallEdgeSource> edges, FSharpList<CallCaptureIssue> issues)
    {
      this.profile = profile;
      this.status = status;
      this.rawSourceSha256 = rawSourceSha256;
      this.keyKind = keyKind;
      this.nodes = nodes;
      this.edges = edges;
      this.issues = issues;
    }

    /// <summary>
    /// The %+A output also prints the contained lists and each issue through their own formatting,
    /// so large captures produce long text.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CallStructureCapture, string>, Unit, string, string, CallStructureCapture>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Compares lexicographically over profile, status, rawSourceSha256, keyKind, nodes, edges and
    /// issues, returning the first non-zero result. For example, with equal strings and nodes, edge
    /// lists of length 1 and 2 whose first edges match are decided at the edges step, and the
    /// shorter list sorts first.
    /// </summary>
    public int CompareTo(CallStructureCapture obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int profileResult = string.CompareOrdinal(this.profile, obj.profile);
          if (profileResult < 0)
          {
            return profileResult;
          }
          if (profileResult > 0)
          {
            return profileResult;
          }
          int statusResult = string.CompareOrdinal(this.status, obj.status);
          if (statusResult < 0)
          {
            return statusResult;
          }
          if (statusResult > 0)
          {
            return statusResult;
          }
          int shaResult = string.CompareOrdinal(this.rawSourceSha256, obj.rawSourceSha256);
          if (shaResult < 0)
          {
            return shaResult;
          }
          if (shaResult > 0)
          {
            return shaResult;
          }
          int keyKindResult = string.CompareOrdinal(this.keyKind, obj.keyKind);
          if (keyKindResult < 0)
          {
            return keyKindResult;
          }
          if (keyKindResult > 0)
          {
            return keyKindResult;
          }
          // The list comparisons use the F# generic comparer, so each element, including each
          // CallCaptureIssue, is compared through its own structural CompareTo.
          IComparer comparer = LanguagePrimitives.GenericComparer;
          int nodesResult = this.nodes.CompareTo((object)obj.nodes, comparer);
          if (nodesResult < 0)
          {
            return nodesResult;
          }
          if (nodesResult > 0)
          {
            return nodesResult;
          }
          int edgesResult = this.edges.CompareTo((object)obj.edges, comparer);
          if (edgesResult < 0)
          {
            return edgesResult;
          }
          if (edgesResult > 0)
          {
            return edgesResult;
          }
          return this.issues.CompareTo((object)obj.issues, comparer);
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
    /// The explicit cast throws InvalidCastException for another type; null passes the cast and
    /// gives 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((CallStructureCapture)obj);
    }

    /// <summary>
    /// Follows the same steps as the typed CompareTo, except that the caller's comparer goes into
    /// all three list comparisons in place of the generic comparer.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      CallStructureCapture callStructureCapture = (CallStructureCapture)obj;
      if (this != null)
      {
        if ((CallStructureCapture)obj != null)
        {
          int profileResult = string.CompareOrdinal(this.profile, callStructureCapture.profile);
          if (profileResult < 0)
          {
            return profileResult;
          }
          if (profileResult > 0)
          {
            return profileResult;
          }
          int statusResult = string.CompareOrdinal(this.status, callStructureCapture.status);
          if (statusResult < 0)
          {
            return statusResult;
          }
          if (statusResult > 0)
          {
            return statusResult;
          }
          int shaResult = string.CompareOrdinal(this.rawSourceSha256, callStructureCapture.rawSourceSha256);
          if (shaResult < 0)
          {
            return shaResult;
          }
          if (shaResult > 0)
          {
            return shaResult;
          }
          int keyKindResult = string.CompareOrdinal(this.keyKind, callStructureCapture.keyKind);
          if (keyKindResult < 0)
          {
            return keyKindResult;
          }
          if (keyKindResult > 0)
          {
            return keyKindResult;
          }
          int nodesResult = this.nodes.CompareTo((object)callStructureCapture.nodes, comp);
          if (nodesResult < 0)
          {
            return nodesResult;
          }
          if (nodesResult > 0)
          {
            return nodesResult;
          }
          int edgesResult = this.edges.CompareTo((object)callStructureCapture.edges, comp);
          if (edgesResult < 0)
          {
            return edgesResult;
          }
          if (edgesResult > 0)
          {
            return edgesResult;
          }
          return this.issues.CompareTo((object)callStructureCapture.issues, comp);
        }
        return 1;
      }
      if ((CallStructureCapture)obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Combines the fields from last to first, issues through profile, with the same
    /// constant-and-shift step as CallCaptureIssue. Only the list hashes use comp. Changing the
    /// order of these lines changes every hash value but does not affect equality.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int hash = 0;
        hash = -1640531527 + (this.issues.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (this.edges.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (this.nodes.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((this.keyKind == null ? 0 : this.keyKind.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((this.rawSourceSha256 == null ? 0 : this.rawSourceSha256.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((this.status == null ? 0 : this.status.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((this.profile == null ? 0 : this.profile.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        return hash;
      }
      return 0;
    }

    public override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Stops at the first mismatch in profile, status, rawSourceSha256, keyKind, nodes, edges and
    /// issues. List equality goes element by element under comp.
    /// </summary>
    public bool Equals(CallStructureCapture obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.profile, obj.profile))
          {
            if (string.Equals(this.status, obj.status))
            {
              if (string.Equals(this.rawSourceSha256, obj.rawSourceSha256))
              {
                if (string.Equals(this.keyKind, obj.keyKind))
                {
                  if (this.nodes.Equals((object)obj.nodes, comp))
                  {
                    if (this.edges.Equals((object)obj.edges, comp))
                    {
                      return this.issues.Equals((object)obj.issues, comp);
                    }
                    return false;
                  }
                  return false;
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Reached when a capture is compared as an element of a structural container. Null or another
    /// type gives false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      CallStructureCapture callStructureCapture = this;
      CallStructureCapture callStructureCapture2 = obj as CallStructureCapture;
      if (callStructureCapture2 != null)
      {
        return callStructureCapture.Equals(callStructureCapture2, comp);
      }
      return false;
    }

    /// <summary>
    /// Default equality compares the strings ordinally, then the lists with F# generic equality,
    /// which applies each element's own equality.
    /// </summary>
    public bool Equals(CallStructureCapture obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.profile, obj.profile))
          {
            if (string.Equals(this.status, obj.status))
            {
              if (string.Equals(this.rawSourceSha256, obj.rawSourceSha256))
              {
                if (string.Equals(this.keyKind, obj.keyKind))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<CallNodeSource>>(this.nodes, obj.nodes))
                  {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<CallEdgeSource>>(this.edges, obj.edges))
                    {
                      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<CallCaptureIssue>>(this.issues, obj.issues);
                    }
                    return false;
                  }
                  return false;
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Routes through the typed Equals; null or another type gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
      CallStructureCapture callStructureCapture = obj as CallStructureCapture;
      if (callStructureCapture != null)
      {
        return this.Equals(callStructureCapture);
      }
      return false;
    }
  }
}
