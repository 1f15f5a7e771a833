/*
 * Represents an authentication choice as a closed union of three cases: no credentials, Basic, or
 * Digest carrying a DigestChallenge record with realm, nonce and optional qop, opaque and
 * algorithm values. The two data-free cases are served as shared static instances, while
 * NewDigestAuth allocates a fresh DigestAuth around each challenge. An integer tag (0, 1, 2)
 * identifies each case and drives ordering, equality and hashing, and only two Digest cases look
 * into their payloads. For payloads, the union defers to DigestChallenge's own CompareTo, Equals
 * and GetHashCode. DigestChallenge compares and hashes its five fields through FSharp.Core
 * helpers, so challenges with equal field values behave as the same key in hashed collections.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Security.Cryptography;
using Microsoft.FSharp.Core;
namespace Melronor.Host {
  public static partial class HostRtspRelay {
    [System.SerializableAttribute]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal abstract partial class RtspAuthScheme : global::System.IEquatable<HostRtspRelay.RtspAuthScheme>, global::System.Collections.IStructuralEquatable, global::System.IComparable<HostRtspRelay.RtspAuthScheme>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      /// <summary>
      /// The one NoAuth object that the NoAuth property hands out; since every caller of the
      /// property gets this same reference, NoAuth values taken from it also pass reference
      /// comparison.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Melronor.Host.HostRtspRelay.RtspAuthScheme _unique_NoAuth = new global::Melronor.Host.HostRtspRelay.RtspAuthScheme._NoAuth();
      /// <summary>
      /// Shared BasicAuth object, in the same role as _unique_NoAuth; it holds no state, so one
      /// instance serves every caller of the BasicAuth property.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Melronor.Host.HostRtspRelay.RtspAuthScheme _unique_BasicAuth = new global::Melronor.Host.HostRtspRelay.RtspAuthScheme._BasicAuth();
      /// <summary>
      /// DynamicDependency asks the trimmer to keep this type's fields, properties and nested case
      /// types, which reflection-based "%A" printing in ToString and __DebugDisplay reads. The
      /// internal constructor limits subclasses to this assembly; the tag expressions below know
      /// only DigestAuth and _BasicAuth and give any other subtype tag 0.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostRtspRelay.RtspAuthScheme))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RtspAuthScheme() {}
      /// <summary>
      /// Tag 0 case; returns the shared instance instead of allocating.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static global::Melronor.Host.HostRtspRelay.RtspAuthScheme NoAuth {[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
          return HostRtspRelay.RtspAuthScheme._unique_NoAuth;
        }
      }
      /// <summary>
      /// Tests the runtime type rather than reference identity, so any _NoAuth object answers true,
      /// including one not taken from _unique_NoAuth.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool IsNoAuth {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return (object)this is HostRtspRelay.RtspAuthScheme._NoAuth;
          }
        }
      
      /// <summary>
      /// Tag 1 case; like NoAuth, it always returns the single shared instance.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static global::Melronor.Host.HostRtspRelay.RtspAuthScheme BasicAuth {[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      [global::System.Diagnostics.DebuggerNonUserCode]
      get {
          return HostRtspRelay.RtspAuthScheme._unique_BasicAuth;
        }
      }
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool IsBasicAuth {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return (object)this is HostRtspRelay.RtspAuthScheme._BasicAuth;
          }
        }
      
      /// <summary>
      /// The only case with a payload. Each call allocates a new DigestAuth, so two calls with
      /// equal challenges give distinct objects that still compare equal through Equals and hash
      /// alike.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
      internal static global::Melronor.Host.HostRtspRelay.RtspAuthScheme NewDigestAuth(global::Melronor.Host.HostRtspRelay.DigestChallenge item) {
        return new global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth(item);
        }
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool IsDigestAuth {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return (object)this is HostRtspRelay.RtspAuthScheme.DigestAuth;
          }
        }
      
      /// <summary>
      /// Maps DigestAuth to 2, _BasicAuth to 1 and everything else to 0. The same conditional is
      /// repeated inline in CompareTo, Equals and GetHashCode, so any change to the numbering must
      /// be made in all of them together.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int Tag {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get {
          return ((object)this is HostRtspRelay.RtspAuthScheme.DigestAuth)? (2) : (((object)this is HostRtspRelay.RtspAuthScheme._BasicAuth)? (1) : (0));
          }
        }
      
      /// <summary>
      /// Backs the DebuggerDisplay attribute on this class and its cases, formatting the value with
      /// FSharp.Core structured "%A" printing; the plus flag includes non-public members.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Runtime.CompilerServices.SpecialName]
      internal object __DebugDisplay() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostRtspRelay.RtspAuthScheme, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostRtspRelay.RtspAuthScheme, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }
      
      /// <summary>
      /// Prints the case name and, for a Digest case, its challenge record through the same
      /// structured "%+A" printing.
      /// </summary>
      public override string ToString() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostRtspRelay.RtspAuthScheme, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostRtspRelay.RtspAuthScheme, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Host.HostRtspRelay.RtspAuthScheme>("%+A")).Invoke(this);
        }
      
      /// <summary>
      /// Orders by tag first, giving NoAuth &lt; BasicAuth &lt; DigestAuth. Only two Digest cases
      /// look further, comparing their challenges with FSharp.Core's GenericComparer. A null
      /// argument sorts before any instance, so the method returns 1.
      /// </summary>
      public int CompareTo(global::Melronor.Host.HostRtspRelay.RtspAuthScheme obj) {
        if((object)this == (object)obj) {
          return 0;
          }
        else {
            if((object)this == null) {
              return -1;
              }
            else {
                if((object)obj == null) {
                  return 1;
                  }
                else {
                    // Each side's tag is computed inline with the same rule as the Tag property.
                    int tag1 = ((object)this is HostRtspRelay.RtspAuthScheme.DigestAuth)? (2) : (((object)this is HostRtspRelay.RtspAuthScheme._BasicAuth)? (1) : (0));
                    int tag2 = ((object)obj is HostRtspRelay.RtspAuthScheme.DigestAuth)? (2) : (((object)obj is HostRtspRelay.RtspAuthScheme._BasicAuth)? (1) : (0));
                    if(tag1 == tag2) {
                      if((object)this is Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth) {
                        global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth uco1 = (global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth)(object)this;
                        global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth uco2 = (global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth)(object)obj;
                        // Goes through DigestChallenge.CompareTo(object, IComparer), which reaches
                        // HostRtspRelay.CompareDigestChallenges with GenericComparer as the
                        // comparer.
                        return uco1.item.CompareTo((object)uco2.item, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
                        }
                      else {
                        // Equal tags outside Digest mean both are NoAuth or both are BasicAuth;
                        // neither carries data, so they rank equal.
                        return 0;
                        }
                      }
                    else {
                      // Example: BasicAuth against DigestAuth gives tag1 = 1 and tag2 = 2, so the
                      // result is 1 - 2 = -1 and BasicAuth sorts first.
                      return tag1 - tag2;
                      }
                    }
                  }
                }
              }
        
      /// <summary>
      /// The cast throws InvalidCastException when obj is some other type. A null obj passes the
      /// cast and reaches the null branch, which returns 1.
      /// </summary>
      public int CompareTo(object obj) {
        return this.CompareTo((global::Melronor.Host.HostRtspRelay.RtspAuthScheme)obj);
        }
      
      /// <summary>
      /// Same tag rules as the typed CompareTo, but the caller's comparer, rather than
      /// GenericComparer, is handed down to the challenge comparison, so structural comparison of
      /// an enclosing collection controls how challenges are ordered.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        if((object)this == (object)obj) {
          return 0;
          }
        else {
            if((object)this == null) {
              return -1;
              }
            else {
                // This cast throws InvalidCastException if obj is not an RtspAuthScheme, before
                // any tag is looked at.
                if((global::Melronor.Host.HostRtspRelay.RtspAuthScheme)obj == null) {
                  return 1;
                  }
                else {
                    int tag1 = ((object)this is HostRtspRelay.RtspAuthScheme.DigestAuth)? (2) : (((object)this is HostRtspRelay.RtspAuthScheme._BasicAuth)? (1) : (0));
                    int tag2 = ((global::Melronor.Host.HostRtspRelay.RtspAuthScheme)obj is HostRtspRelay.RtspAuthScheme.DigestAuth)? (2) : (((global::Melronor.Host.HostRtspRelay.RtspAuthScheme)obj is HostRtspRelay.RtspAuthScheme._BasicAuth)? (1) : (0));
                    if(tag1 == tag2) {
                      if((object)this is Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth) {
                        global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth uco1 = (global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth)(object)this;
                        global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth uco2 = (global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth)(object)(global::Melronor.Host.HostRtspRelay.RtspAuthScheme)obj;
                        return uco1.item.CompareTo((object)uco2.item, comp);
                        }
                      else {
                        return 0;
                        }
                      }
                    else {
                      return tag1 - tag2;
                      }
                    }
                  }
                }
              }
        
      /// <summary>
      /// Non-Digest cases hash to their tag alone (NoAuth 0, BasicAuth 1), so equal data-free cases
      /// always hash equally, as Equals requires.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        if((object)this == null) {
          return 0;
          }
        else {
            int hashResult = 0;
            if((object)this is Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth) {
              global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth uco = (global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth)(object)this;
              hashResult = 2;
              // Mixes the challenge hash into the tag. With hashResult = 2, (2 << 6) + (2 >> 2) =
              // 128 + 0 = 128, so the result is -1640531527 + (challengeHash + 128), wrapping
              // around on overflow in C#'s default unchecked arithmetic.
              hashResult = -1640531527 + (uco.item.GetHashCode(comp) + ((hashResult << 6) + (hashResult >> 2)));
              return hashResult;
              }
            else {
              // This branch is only reached for non-Digest objects, so the expression yields 1 or
              // 0.
              return ((object)this is Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth)? (2) : (((object)this is Melronor.Host.HostRtspRelay.RtspAuthScheme._BasicAuth)? (1) : (0));
              }
            }
          }
        
      /// <summary>
      /// Sealed, so the case classes cannot change hashing apart from equality. Uses FSharp.Core's
      /// GenericEqualityComparer so the parameterless hash agrees with the typed Equals used by
      /// default equality comparers.
      /// </summary>
      public sealed override int GetHashCode() {
        return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
      
      /// <summary>
      /// Requires equal tags, then Digest cases defer to the internal DigestChallenge.Equals
      /// overload with the same comparer; data-free cases with equal tags are equal. The public
      /// Equals(object, IEqualityComparer) reaches this after its type check.
      /// </summary>
      internal bool Equals(global::Melronor.Host.HostRtspRelay.RtspAuthScheme obj, global::System.Collections.IEqualityComparer comp) {
        if((object)this == (object)obj) {
          return true;
          }
        else {
            if((object)this == null) {
              return false;
              }
            else {
                if((object)obj == null) {
                  return false;
                  }
                else {
                    int tag1 = ((object)this is HostRtspRelay.RtspAuthScheme.DigestAuth)? (2) : (((object)this is HostRtspRelay.RtspAuthScheme._BasicAuth)? (1) : (0));
                    int tag2 = ((object)obj is HostRtspRelay.RtspAuthScheme.DigestAuth)? (2) : (((object)obj is HostRtspRelay.RtspAuthScheme._BasicAuth)? (1) : (0));
                    if(tag1 == tag2) {
                      if((object)this is Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth) {
                        global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth uco1 = (global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth)(object)this;
                        global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth uco2 = (global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth)(object)obj;
                        // Passes the caller's comparer through so the challenge's option fields
                        // are compared the way the enclosing structural comparison asks.
                        return uco1.item.Equals(uco2.item, comp);
                        }
                      else {
                        return true;
                        }
                      }
                    else {
                      return false;
                      }
                    }
                  }
                }
              }
        
      /// <summary>
      /// Returns false for null or any object that is not an RtspAuthScheme, instead of throwing as
      /// CompareTo(object) does.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        HostRtspRelay.RtspAuthScheme _ = (obj as HostRtspRelay.RtspAuthScheme);
        if(object.ReferenceEquals(_, (object)null)) {
          return false;
          }
        else {
            return this.Equals(_, comp);
          }
        }
      
      /// <summary>
      /// IEquatable implementation with the same tag rules as the comparer overload. Digest
      /// payloads are compared with DigestChallenge.Equals(DigestChallenge), which uses
      /// FSharp.Core's equivalence-relation equality for the option fields.
      /// </summary>
      public bool Equals(global::Melronor.Host.HostRtspRelay.RtspAuthScheme obj) {
        if((object)this == (object)obj) {
          return true;
          }
        else {
            if((object)this == null) {
              return false;
              }
            else {
                if((object)obj == null) {
                  return false;
                  }
                else {
                    int tag1 = ((object)this is HostRtspRelay.RtspAuthScheme.DigestAuth)? (2) : (((object)this is HostRtspRelay.RtspAuthScheme._BasicAuth)? (1) : (0));
                    int tag2 = ((object)obj is HostRtspRelay.RtspAuthScheme.DigestAuth)? (2) : (((object)obj is HostRtspRelay.RtspAuthScheme._BasicAuth)? (1) : (0));
                    if(tag1 == tag2) {
                      if((object)this is Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth) {
                        global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth uco1 = (global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth)(object)this;
                        global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth uco2 = (global::Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth)(object)obj;
                        // Structural, not reference, comparison of the payloads: two DigestAuth
                        // objects built from different but equal challenges are equal.
                        return uco1.item.Equals(uco2.item);
                        }
                      else {
                        return true;
                        }
                      }
                    else {
                      return false;
                      }
                    }
                  }
                }
              }
        
      /// <summary>
      /// Sealed together with GetHashCode so no case class can redefine equality and break the rule
      /// that equal values hash alike.
      /// </summary>
      public sealed override bool Equals(object obj) {
        HostRtspRelay.RtspAuthScheme _ = (obj as HostRtspRelay.RtspAuthScheme);
        if(object.ReferenceEquals(_, (object)null)) {
          return false;
          }
        else {
            return this.Equals(_);
          }
        }
      /// <summary>
      /// Tag 0 case class. It has no fields, and the debugger shows it through NoAuthDebugView.
      /// </summary>
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(Melronor.Host.HostRtspRelay.RtspAuthScheme.NoAuthDebugView))]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class _NoAuth : global::Melronor.Host.HostRtspRelay.RtspAuthScheme {
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostRtspRelay.RtspAuthScheme))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal _NoAuth() : base() {
          }
        }
      /// <summary>
      /// Tag 1 case class with no fields; its debugger proxy is the class itself.
      /// </summary>
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(Melronor.Host.HostRtspRelay.RtspAuthScheme._BasicAuth))]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class _BasicAuth : global::Melronor.Host.HostRtspRelay.RtspAuthScheme {
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostRtspRelay.RtspAuthScheme))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal _BasicAuth() : base() {
          }
        }
      /// <summary>
      /// Tag 2 case class holding one challenge. The readonly item keeps a DigestAuth bound to the
      /// same challenge object, although that object's own fields stay writable.
      /// </summary>
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(Melronor.Host.HostRtspRelay.RtspAuthScheme.DigestAuth))]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class DigestAuth : global::Melronor.Host.HostRtspRelay.RtspAuthScheme {
        /// <summary>
        /// Backing field read directly by CompareTo, Equals and GetHashCode in the base class.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Melronor.Host.HostRtspRelay.DigestChallenge item;
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostRtspRelay.RtspAuthScheme))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DigestAuth(global::Melronor.Host.HostRtspRelay.DigestChallenge item) : base() {
            this.item = item;
          }
        /// <summary>
        /// Returns the stored reference itself, so changes made through it show up in this scheme's
        /// equality, ordering and hash.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
        internal global::Melronor.Host.HostRtspRelay.DigestChallenge Item {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
              return this.item;
              }
            }
          }
        /// <summary>
        /// Debugger proxy for _NoAuth. It only keeps the instance in a field hidden from the
        /// debugger, so the NoAuth case shows no expandable members.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal class NoAuthDebugView {
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          internal global::Melronor.Host.HostRtspRelay.RtspAuthScheme._NoAuth _obj;
          [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostRtspRelay.RtspAuthScheme))]
          [global::System.Diagnostics.DebuggerNonUserCode]
          public NoAuthDebugView(global::Melronor.Host.HostRtspRelay.RtspAuthScheme._NoAuth obj) {
            this._obj = obj;
            }
          }
        }
        /// <summary>
        /// Record of one Digest challenge: realm and nonce as plain strings, and qop, opaque and
        /// algorithm as options, where FSharp.Core represents None as null. Equality and hashing
        /// take all five fields into account.
        /// </summary>
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class DigestChallenge : global::System.IEquatable<HostRtspRelay.DigestChallenge>, global::System.Collections.IStructuralEquatable, global::System.IComparable<HostRtspRelay.DigestChallenge>, global::System.IComparable, global::System.Collections.IStructuralComparable {
          /// <summary>
          /// These fields are internal and writable and feed Equals, CompareTo and GetHashCode.
          /// They must not change while an instance is a key in a hashed collection, or inside a
          /// sorted one.
          /// </summary>
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          internal string RealmValue;
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          internal string NonceValue;
          /// <summary>
          /// Optional values; a missing one is None, and the FSharp.Core helpers below compare and
          /// hash None consistently with Some values.
          /// </summary>
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          internal FSharpOption<string> QopValue;
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          internal FSharpOption<string> OpaqueValue;
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          internal FSharpOption<string> AlgorithmValue;
          [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
          internal string Realm {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get {
                return this.RealmValue;
                }
              }
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
            internal string Nonce {
              [global::System.Diagnostics.DebuggerNonUserCode]
              get {
                  return this.NonceValue;
                  }
                }
              [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
              internal FSharpOption<string> Qop {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get {
                    return this.QopValue;
                    }
                  }
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
                internal FSharpOption<string> Opaque {
                  [global::System.Diagnostics.DebuggerNonUserCode]
                  get {
                      return this.OpaqueValue;
                      }
                    }
                  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
                  internal FSharpOption<string> Algorithm {
                    [global::System.Diagnostics.DebuggerNonUserCode]
                    get {
                        return this.AlgorithmValue;
                        }
                      }
                    /// <summary>
                    /// Stores the five arguments as given with no checks. A null realm or nonce is
                    /// allowed: GetHashCode counts it as 0, and string.Equals treats two nulls as
                    /// equal.
                    /// </summary>
                    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostRtspRelay.DigestChallenge))]
                    internal DigestChallenge(string realm, string nonce, FSharpOption<string> qop, FSharpOption<string> opaque, FSharpOption<string> algorithm) : 
                        base(){
                        this.RealmValue = realm;
                        this.NonceValue = nonce;
                        this.QopValue = qop;
                        this.OpaqueValue = opaque;
                        this.AlgorithmValue = algorithm;
                      }
                    /// <summary>
                    /// Prints the record's fields with FSharp.Core structured "%+A" formatting.
                    /// </summary>
                    public override string ToString() {
                      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostRtspRelay.DigestChallenge, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Host.HostRtspRelay.DigestChallenge, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Host.HostRtspRelay.DigestChallenge>("%+A")).Invoke(this);
                      }
                    
                    /// <summary>
                    /// After the reference and null checks, the ordering comes from
                    /// HostRtspRelay.CompareChallenges, called with null as its third argument. A
                    /// null obj makes this instance sort after it.
                    /// </summary>
                    public int CompareTo(global::Melronor.Host.HostRtspRelay.DigestChallenge obj) {
                      if((object)this == (object)obj) {
                        return 0;
                        }
                      else {
                          if((object)this == null) {
                            return -1;
                            }
                          else {
                              if((object)obj == null) {
                                return 1;
                                }
                              else {
                                  return HostRtspRelay.CompareChallenges(this, obj, null);
                                  }
                                }
                              }
                            }
                          
                    /// <summary>
                    /// The cast throws InvalidCastException for any object that is not a
                    /// DigestChallenge.
                    /// </summary>
                    public int CompareTo(object obj) {
                      return this.CompareTo((global::Melronor.Host.HostRtspRelay.DigestChallenge)obj);
                      }
                      
                    /// <summary>
                    /// This is the path RtspAuthScheme.CompareTo takes for two Digest cases. It
                    /// hands the caller's comparer to HostRtspRelay.CompareDigestChallenges as its
                    /// first argument.
                    /// </summary>
                    public int CompareTo(object obj, global::System.Collections.IComparer comp) {
                      if((object)this == (object)obj) {
                        return 0;
                        }
                      else {
                          if((object)this == null) {
                            return -1;
                            }
                          else {
                              if((global::Melronor.Host.HostRtspRelay.DigestChallenge)obj == null) {
                                return 1;
                                }
                              else {
                                  return HostRtspRelay.CompareDigestChallenges(comp, this, (global::Melronor.Host.HostRtspRelay.DigestChallenge)obj, null);
                                  }
                                }
                              }
                            }
                          
                    /// <summary>
                    /// Folds the fields in reverse declaration order (algorithm, opaque, qop,
                    /// nonce, realm). Each step computes num = -1640531527 + (fieldHash + ((num
                    /// &lt;&lt; 6) + (num &gt;&gt; 2))), so the same values in other fields give a
                    /// different hash.
                    /// </summary>
                    public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
                      if((object)this == null) {
                        return 0;
                        }
                      else {
                          // Starting from 0, the first step gets nothing from num, since (0 << 6)
                          // + (0 >> 2) = 0, so after it num is -1640531527 + algorithmHash.
                          int num = 0;
                          // Option fields are hashed with the caller's comparer, so the result
                          // matches the comparer-based Equals overload.
                          num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.AlgorithmValue) + ((num << 6) + (num >> 2)));
                          num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.OpaqueValue) + ((num << 6) + (num >> 2)));
                          num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.QopValue) + ((num << 6) + (num >> 2)));
                          // Nonce and realm use string.GetHashCode directly, not comp, with null
                          // counted as 0. On .NET Core, string hashes are randomized per process,
                          // so this hash should not be stored or compared across processes.
                          string stringValue = this.NonceValue;
                          num = -1640531527 + ((!object.ReferenceEquals(stringValue, null)? stringValue.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                          string stringValue1 = this.RealmValue;
                          num = -1640531527 + ((!object.ReferenceEquals(stringValue1, null)? stringValue1.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                          return num;
                          }
                        }
                      
                    /// <summary>
                    /// Uses GenericEqualityComparer so the default hash agrees with the typed
                    /// Equals used by Dictionary and HashSet.
                    /// </summary>
                    public sealed override int GetHashCode() {
                      return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
                      }
                      
                    /// <summary>
                    /// Compares realm and nonce with ordinal, case-sensitive string.Equals
                    /// regardless of comp, then the three options with the caller's comparer. The
                    /// &amp;&amp; chain stops at the first mismatch.
                    /// </summary>
                    internal bool Equals(global::Melronor.Host.HostRtspRelay.DigestChallenge obj, global::System.Collections.IEqualityComparer comp) {
                      if((object)this == (object)obj) {
                        return true;
                        }
                      else {
                          if((object)this == null) {
                            return false;
                            }
                          else {
                              if((object)obj == null) {
                                return false;
                                }
                              else {
                                  return string.Equals(this.RealmValue, obj.RealmValue)
                                      && string.Equals(this.NonceValue, obj.NonceValue)
                                      && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.QopValue, obj.QopValue)
                                      && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.OpaqueValue, obj.OpaqueValue)
                                      && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, this.AlgorithmValue, obj.AlgorithmValue);
                                  }
                                }
                              }
                            }
                          
                    /// <summary>
                    /// Returns false for null or a non-DigestChallenge object instead of throwing.
                    /// </summary>
                    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
                      HostRtspRelay.DigestChallenge _ = (obj as HostRtspRelay.DigestChallenge);
                      if(object.ReferenceEquals(_, (object)null)) {
                        return false;
                        }
                      else {
                          return this.Equals(_, comp);
                          }
                        }
                      
                    /// <summary>
                    /// Typed equality with the same field order as the comparer overload. The
                    /// option fields use FSharp.Core's equivalence-relation equality, which for
                    /// string options gives the same answer as the comparer path.
                    /// </summary>
                    public bool Equals(global::Melronor.Host.HostRtspRelay.DigestChallenge obj) {
                      if((object)this == (object)obj) {
                        return true;
                        }
                      else {
                          if((object)this == null) {
                            return false;
                            }
                          else {
                              if((object)obj == null) {
                                return false;
                                }
                              else {
                                  return string.Equals(this.RealmValue, obj.RealmValue)
                                      && string.Equals(this.NonceValue, obj.NonceValue)
                                      && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(this.QopValue, obj.QopValue)
                                      && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(this.OpaqueValue, obj.OpaqueValue)
                                      && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(this.AlgorithmValue, obj.AlgorithmValue);
                                  }
                                }
                              }
                            }
                          
                    /// <summary>
                    /// Sealed together with GetHashCode, and returns false for null or foreign
                    /// types.
                    /// </summary>
                    public sealed override bool Equals(object obj) {
                      HostRtspRelay.DigestChallenge _ = (obj as HostRtspRelay.DigestChallenge);
                      if(object.ReferenceEquals(_, (object)null)) {
                        return false;
                        }
                      else {
                          return this.Equals(_);
                          }
                        }
                      }
                }
              } 
