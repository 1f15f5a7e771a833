/*
 * Function objects in F#'s FSharpFunc form that support lowering of call bindings, covering calls
 * between systems and keys built from (system, callback, item) triples. Stateless ones expose a
 * shared Instance. Stateful ones capture sets, maps, a flag or a ref cell in their constructor and
 * read them on each Invoke, so those values must be built before the closure is called. The Curry
 * chains take a curried string function and feed it one argument at a time. Each step wraps the
 * partial result in the next step, so the final string appears only when the last argument
 * arrives.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;

namespace Melronor.Ir {
  public static partial class IrLowering {

    //callees of a system from the call adjacency map, empty when the system calls nothing
    internal sealed partial class CallAdjacencyLookup : FSharpFunc<string, FSharpList<string>> {
      /// <summary>
      /// Looks the name up in callAdj. TryFind gives null, which is F#'s None, when the key is
      /// absent, so a system with no entry yields an empty list instead of an exception. A present
      /// set becomes a list in ascending order, since F# sets are ordered.
      /// </summary>
      public override FSharpList<string> Invoke( string name ) {
        var callees = MapModule.TryFind( name, callAdj );
        return callees != null ? SetModule.ToList<string>( callees.Value ) : FSharpList<string>.Empty;
      }
    }

    //caller outside the active set that calls into it
    internal sealed class CallerIntoActive : FSharpFunc<Tuple<string, string>, FSharpOption<string>> {
      public FSharpSet<string> activeSet;
      internal CallerIntoActive( FSharpSet<string> activeSet ) {
        this.activeSet = activeSet;
      }
      /// <summary>
      /// Keeps only edges that cross into the active set from outside. With active {A}, (B, A)
      /// gives Some B, while (A, B) and (A, A) give null, which is F#'s None. Edges inside the set
      /// or leaving it are dropped.
      /// </summary>
      public override FSharpOption<string> Invoke( Tuple<string, string> edge ) {
        var caller = edge.Item1;
        var callee = edge.Item2;
        if( !SetModule.Contains( caller, activeSet ) && SetModule.Contains( callee, activeSet ) )
          return FSharpOption<string>.Some( caller );
        return null;
      }
    }

    //role of a system relative to the active systems
    internal sealed class RoleOfSystem : FSharpFunc<SystemDecl, Tuple<string, RelativeSystemRole>> {
      public FSharpSet<string> activeSet;
      public FSharpSet<string> hop1Subordinates;
      /// <summary>
      /// A ref cell rather than a plain set, so Invoke reads contents at call time and sees any set
      /// stored into the cell after this closure was built.
      /// </summary>
      public FSharpRef<FSharpSet<string>> encapsulatedSet;
      public FSharpSet<string> upperCallerSet;
      internal RoleOfSystem( FSharpSet<string> activeSet, FSharpSet<string> hop1Subordinates, FSharpRef<FSharpSet<string>> encapsulatedSet, FSharpSet<string> upperCallerSet ) {
        this.activeSet = activeSet;
        this.hop1Subordinates = hop1Subordinates;
        this.encapsulatedSet = encapsulatedSet;
        this.upperCallerSet = upperCallerSet;
      }
      /// <summary>
      /// The checks run in a fixed order and the first match wins, so a name in several sets gets
      /// the earliest role. A system in both activeSet and hop1Subordinates is ActiveTarget, and
      /// one in none of the four sets falls through to DisconnectedExternal. Example: with
      /// activeSet {A} and upperCallerSet {A, C}, A maps to (A, ActiveTarget) and C to (C,
      /// UpperCaller).
      /// </summary>
      public override Tuple<string, RelativeSystemRole> Invoke( SystemDecl s ) {
        RelativeSystemRole role;
        if( SetModule.Contains( s.Name, activeSet ) ) role = RelativeSystemRole.ActiveTarget;
        else if( SetModule.Contains( s.Name, hop1Subordinates ) ) role = RelativeSystemRole.PassiveSubordinate;
        else if( SetModule.Contains( s.Name, encapsulatedSet.contents ) ) role = RelativeSystemRole.EncapsulatedPlant;
        else if( SetModule.Contains( s.Name, upperCallerSet ) ) role = RelativeSystemRole.UpperCaller;
        else role = RelativeSystemRole.DisconnectedExternal;
        return new Tuple<string, RelativeSystemRole>( s.Name, role );
      }
    }

    /// <summary>
    /// Projects a call binding to (CallIndex, TargetRef). Tuple compares structurally, so two
    /// bindings with the same index and target ref produce equal keys. It holds no state, so the
    /// shared Instance serves every use.
    /// </summary>
    internal sealed class CallBindingKey : FSharpFunc<CallBindingDecl, Tuple<int, string>> {
      internal CallBindingKey() {
      }
      public override Tuple<int, string> Invoke( CallBindingDecl cb ) {
        return new Tuple<int, string>( cb.CallIndex, cb.TargetRef );
      }
      internal static readonly CallBindingKey Instance = new CallBindingKey();
    }

    /// <summary>
    /// Takes both arguments in one call through the OptimizedClosures base, so a caller can pass
    /// index and name together without an intermediate one-argument closure. Example: (0, "x")
    /// gives (0, "x").
    /// </summary>
    internal sealed class IndexedName : OptimizedClosures.FSharpFunc<int, string, Tuple<int, string>> {
      internal IndexedName() {
      }
      public override Tuple<int, string> Invoke( int idx, string name ) {
        return new Tuple<int, string>( idx, name );
      }
      internal static readonly IndexedName Instance = new IndexedName();
    }

    /// <summary>
    /// Reverses the argument order so the key comes first. Index 2 with key ("s", "cb", "x") gives
    /// (("s", "cb", "x"), 2), a key-to-index pair.
    /// </summary>
    internal sealed class KeyWithIndex : OptimizedClosures.FSharpFunc<int, Tuple<string, string, string>, Tuple<Tuple<string, string, string>, int>> {
      internal KeyWithIndex() {
      }
      public override Tuple<Tuple<string, string, string>, int> Invoke( int index, Tuple<string, string, string> key ) {
        return new Tuple<Tuple<string, string, string>, int>( key, index );
      }
      internal static readonly KeyWithIndex Instance = new KeyWithIndex();
    }

    /// <summary>
    /// Keeps only the item part of a (system, callback, item) key. The result is a plain string,
    /// the same type as the keys of QualifiedName's nameCount.
    /// </summary>
    internal sealed class ThirdOfKey : FSharpFunc<Tuple<string, string, string>, string> {
      internal ThirdOfKey() {
      }
      public override string Invoke( Tuple<string, string, string> key ) {
        return key.Item3;
      }
      internal static readonly ThirdOfKey Instance = new ThirdOfKey();
    }

    /// <summary>
    /// Drops the middle callback part, so ("s", "cb", "x") gives ("s", "x"). This pair has the same
    /// type as the keys of QualifiedName's sysNameCount.
    /// </summary>
    internal sealed class FirstAndThirdOfKey : FSharpFunc<Tuple<string, string, string>, Tuple<string, string>> {
      internal FirstAndThirdOfKey() {
      }
      public override Tuple<string, string> Invoke( Tuple<string, string, string> key ) {
        return new Tuple<string, string>( key.Item1, key.Item3 );
      }
      internal static readonly FirstAndThirdOfKey Instance = new FirstAndThirdOfKey();
    }

    /// <summary>
    /// Last step of the three-argument chain. It applies the function left after two arguments to
    /// the third and returns that string unchanged.
    /// </summary>
    internal sealed class Curry3AStep3 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> next;
      internal Curry3AStep3( FSharpFunc<string, string> next ) {
        this.next = next;
      }
      public override string Invoke( string arg ) {
        return next.Invoke( arg );
      }
    }

    /// <summary>
    /// Middle step. It applies the wrapped function to the second argument and wraps the partial
    /// result in the last step, so no string is produced until the third argument comes.
    /// </summary>
    internal sealed class Curry3AStep2 : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> next;
      internal Curry3AStep2( FSharpFunc<string, FSharpFunc<string, string>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, string> Invoke( string arg ) {
        return new Curry3AStep3( next.Invoke( arg ) );
      }
    }

    /// <summary>
    /// Entry of the three-argument chain. Calling it with "a", "b", "c" in turn gives the same
    /// string as next applied to "a", "b", "c". The B to E chains have the same shape.
    /// </summary>
    internal sealed class Curry3A : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next;
      internal Curry3A( FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke( string arg ) {
        return new Curry3AStep2( next.Invoke( arg ) );
      }
    }

    /// <summary>
    /// Final step of the two-argument chain. It hands the second argument to the function that the
    /// first argument produced.
    /// </summary>
    internal sealed class Curry2AStep2 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> next;
      internal Curry2AStep2( FSharpFunc<string, string> next ) {
        this.next = next;
      }
      public override string Invoke( string arg ) {
        return next.Invoke( arg );
      }
    }

    /// <summary>
    /// Two-argument form of the same pattern. The first argument yields a Curry2AStep2 that waits
    /// for the second, and Curry2B and Curry2C work the same way.
    /// </summary>
    internal sealed class Curry2A : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> next;
      internal Curry2A( FSharpFunc<string, FSharpFunc<string, string>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, string> Invoke( string arg ) {
        return new Curry2AStep2( next.Invoke( arg ) );
      }
    }

    internal sealed class Curry3BStep3 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> next;
      internal Curry3BStep3( FSharpFunc<string, string> next ) {
        this.next = next;
      }
      public override string Invoke( string arg ) {
        return next.Invoke( arg );
      }
    }

    /// <summary>
    /// Each Invoke allocates a new wrapper and leaves next untouched. A chain stopped after one
    /// argument can therefore be reused with different later arguments, and each use stays
    /// independent.
    /// </summary>
    internal sealed class Curry3BStep2 : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> next;
      internal Curry3BStep2( FSharpFunc<string, FSharpFunc<string, string>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, string> Invoke( string arg ) {
        return new Curry3BStep3( next.Invoke( arg ) );
      }
    }

    /// <summary>
    /// Same forwarding as Curry3A under a separate type. Each argument passed costs one wrapper
    /// allocation until the final step returns the string.
    /// </summary>
    internal sealed class Curry3B : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next;
      internal Curry3B( FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke( string arg ) {
        return new Curry3BStep2( next.Invoke( arg ) );
      }
    }

    internal sealed class Curry3CStep3 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> next;
      internal Curry3CStep3( FSharpFunc<string, string> next ) {
        this.next = next;
      }
      public override string Invoke( string arg ) {
        return next.Invoke( arg );
      }
    }

    internal sealed class Curry3CStep2 : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> next;
      internal Curry3CStep2( FSharpFunc<string, FSharpFunc<string, string>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, string> Invoke( string arg ) {
        return new Curry3CStep3( next.Invoke( arg ) );
      }
    }

    internal sealed class Curry3C : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next;
      internal Curry3C( FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke( string arg ) {
        return new Curry3CStep2( next.Invoke( arg ) );
      }
    }

    /// <summary>
    /// next must be non-null. The constructor stores it unchecked, and Invoke would throw
    /// NullReferenceException on the first call.
    /// </summary>
    internal sealed class Curry2BStep2 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> next;
      internal Curry2BStep2( FSharpFunc<string, string> next ) {
        this.next = next;
      }
      public override string Invoke( string arg ) {
        return next.Invoke( arg );
      }
    }

    internal sealed class Curry2B : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> next;
      internal Curry2B( FSharpFunc<string, FSharpFunc<string, string>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, string> Invoke( string arg ) {
        return new Curry2BStep2( next.Invoke( arg ) );
      }
    }

    internal sealed class Curry3DStep3 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> next;
      internal Curry3DStep3( FSharpFunc<string, string> next ) {
        this.next = next;
      }
      public override string Invoke( string arg ) {
        return next.Invoke( arg );
      }
    }

    internal sealed class Curry3DStep2 : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> next;
      internal Curry3DStep2( FSharpFunc<string, FSharpFunc<string, string>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, string> Invoke( string arg ) {
        return new Curry3DStep3( next.Invoke( arg ) );
      }
    }

    /// <summary>
    /// Same three-step forwarding. The result depends only on next and the three arguments, in the
    /// order given.
    /// </summary>
    internal sealed class Curry3D : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next;
      internal Curry3D( FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke( string arg ) {
        return new Curry3DStep2( next.Invoke( arg ) );
      }
    }

    internal sealed class Curry2CStep2 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> next;
      internal Curry2CStep2( FSharpFunc<string, string> next ) {
        this.next = next;
      }
      public override string Invoke( string arg ) {
        return next.Invoke( arg );
      }
    }

    /// <summary>
    /// Same two-step forwarding as Curry2A. Argument order is kept, so swapping the two strings
    /// changes which parameter of next each one fills.
    /// </summary>
    internal sealed class Curry2C : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> next;
      internal Curry2C( FSharpFunc<string, FSharpFunc<string, string>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, string> Invoke( string arg ) {
        return new Curry2CStep2( next.Invoke( arg ) );
      }
    }

    internal sealed class Curry3EStep3 : FSharpFunc<string, string> {
      public FSharpFunc<string, string> next;
      internal Curry3EStep3( FSharpFunc<string, string> next ) {
        this.next = next;
      }
      public override string Invoke( string arg ) {
        return next.Invoke( arg );
      }
    }

    internal sealed class Curry3EStep2 : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> next;
      internal Curry3EStep2( FSharpFunc<string, FSharpFunc<string, string>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, string> Invoke( string arg ) {
        return new Curry3EStep3( next.Invoke( arg ) );
      }
    }

    /// <summary>
    /// Same three-step forwarding. Nothing is cached between calls, so every full application calls
    /// next again.
    /// </summary>
    internal sealed class Curry3E : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next;
      internal Curry3E( FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next ) {
        this.next = next;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke( string arg ) {
        return new Curry3EStep2( next.Invoke( arg ) );
      }
    }

    //qualified name of a (system, callback, item) key
    internal sealed class QualifiedName : FSharpFunc<Tuple<string, string, string>, string> {
      public FSharpMap<string, int> nameCount;
      public FSharpMap<Tuple<string, string>, int> sysNameCount;
      public bool qualifyMultiSystemV2;
      internal QualifiedName( FSharpMap<string, int> nameCount, FSharpMap<Tuple<string, string>, int> sysNameCount, bool qualifyMultiSystemV2 ) {
        this.nameCount = nameCount;
        this.sysNameCount = sysNameCount;
        this.qualifyMultiSystemV2 = qualifyMultiSystemV2;
      }
      /// <summary>
      /// Splits the triple into system, callback and item, and passes them to qualifyWorkName along
      /// with the two count maps and the flag captured at construction. F# maps are immutable, so
      /// repeated calls with one key see the same counts.
      /// </summary>
      public override string Invoke( Tuple<string, string, string> key ) {
        return qualifyWorkName( nameCount, sysNameCount, qualifyMultiSystemV2, key.Item1, key.Item2, key.Item3 );
      }
    }

    internal sealed partial class HasVirtualPolicy : FSharpFunc<Tuple<string, int, bool, FSharpOption<SensingPolicy>>, bool> {
      /// <summary>
      /// Takes and stores nothing, so any two instances behave alike.
      /// </summary>
      internal HasVirtualPolicy() {
      }
    }
  }
}
