/*
 * Holds small function objects, each a subclass of FSharpFunc, that serve as predicates, selectors
 * and projections over connections, ladder elements and port pairs. ActiveInputPredicate and
 * PortValueLookup both read a dictionary that maps a (local id, parameter text) key to an optional
 * scalar value, and they get it at construction. The classes without state expose one shared
 * Instance. A second namespace holds a static list and set of type names, filled once by a static
 * constructor.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.ArtifactScan
{
public static partial class ArtifactScanLd
{
  internal sealed partial class CurriedStringFunction : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
  {
    /// <summary>
    /// Applies Inner to the first string, then wraps the partial result in a StringForwarder.
    /// Callers therefore still get back a function that waits for the second string.
    /// </summary>
    public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
    {
      global::Microsoft.FSharp.Core.FSharpFunc<string, string> func = this.Inner.Invoke(arg10);
      return (global::Microsoft.FSharp.Core.FSharpFunc<string, string>)new global::Melronor.ArtifactScan.ArtifactScanLd.StringForwarder(func);
    }
  }

  /// <summary>
  /// Decides whether a connection counts as driven true. It first checks the connection's own
  /// (local id, parameter) key, then the same local id under "RAIL_ALL". For example, if (4, "IN1")
  /// holds false and (4, "RAIL_ALL") holds true, the result is true.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ActiveInputPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanLd.InConn, bool>
  {
    /// <summary>
    /// The dictionary is shared with the code that builds this object. A missing key and a stored
    /// None both count as not true.
    /// </summary>
    public global::System.Collections.Generic.Dictionary<global::System.Tuple<int, string>, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>> portValues;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ActiveInputPredicate(global::System.Collections.Generic.Dictionary<global::System.Tuple<int, string>, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>> portValues) : base()
    {
      this.portValues = portValues;
    }

    public override bool Invoke(global::Melronor.ArtifactScan.ArtifactScanLd.InConn c)
    {
      global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue> obj = null;
      // The null test is needed because F# represents None as null. TryGetValue can succeed and
      // still yield None, and reading Value on it would throw.
      if (this.portValues.TryGetValue(new global::System.Tuple<int, string>(c.LocalIdValue, c.ParamText), out obj) && (object)obj != null)
      {
        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue> obj2 = obj;
        // The cast below depends on tag 0 being the BooleanValue case. Scalars of any other kind
        // skip this key and fall through to the "RAIL_ALL" check.
        if (obj2.Value.Tag == 0)
        {
          global::Melronor.Ir.ScalarValue obj3 = obj2.Value;
          if (((global::Melronor.Ir.ScalarValue.BooleanValue)obj3).Item)
            return true;
        }
      }
      global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue> obj4 = null;
      // This is the fallback key: a true value stored for the whole local id under "RAIL_ALL"
      // activates every parameter of that id.
      if (this.portValues.TryGetValue(new global::System.Tuple<int, string>(c.LocalIdValue, "RAIL_ALL"), out obj4) && (object)obj4 != null)
      {
        global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue> obj5 = obj4;
        if (obj5.Value.Tag == 0)
        {
          global::Melronor.Ir.ScalarValue obj6 = obj5.Value;
          if (((global::Melronor.Ir.ScalarValue.BooleanValue)obj6).Item)
            return true;
        }
      }
      // Reached when neither key gives a boolean true, whether the keys are absent, hold None or
      // hold a value that is not boolean.
      return false;
    }
  }

  /// <summary>
  /// Pulls the variable name out of an element. Tag 3 (OutVar) yields its target variable and tag 5
  /// (CoilNode) yields its variable name. Every other tag yields None, so the selector can drive
  /// choose-style filtering.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ElementVariableSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanLd.LdElement, global::Microsoft.FSharp.Core.FSharpOption<string>>
  {
    internal static readonly global::Melronor.ArtifactScan.ArtifactScanLd.ElementVariableSelector Instance = new global::Melronor.ArtifactScan.ArtifactScanLd.ElementVariableSelector();

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ElementVariableSelector() : base()
    {
    }

    public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::Melronor.ArtifactScan.ArtifactScanLd.LdElement _arg1)
    {
      switch (_arg1.Tag)
      {
        case 3:
          return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(((global::Melronor.ArtifactScan.ArtifactScanLd.LdElement.OutVar)_arg1)._targetVar);
        case 5:
          return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(((global::Melronor.ArtifactScan.ArtifactScanLd.LdElement.CoilNode)_arg1)._varName);
        default:
          return null;
      }
    }
  }

  /// <summary>
  /// Keeps only the (port role, connections) pairs whose role is "EN", ignoring case, so "en" and
  /// "En" also match. The connection list is read but plays no part in the result.
  /// </summary>
  [global::System.Serializable]
  internal sealed class IsEnableName : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.ArtifactScan.ArtifactScanLd.InConn>>, bool>
  {
    internal static readonly global::Melronor.ArtifactScan.ArtifactScanLd.IsEnableName Instance = new global::Melronor.ArtifactScan.ArtifactScanLd.IsEnableName();

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IsEnableName() : base()
    {
    }

    public override bool Invoke(global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.ArtifactScan.ArtifactScanLd.InConn>> tupledArg)
    {
      string portRole = tupledArg.Item1;
      global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.ArtifactScan.ArtifactScanLd.InConn> conns = tupledArg.Item2;
      return portRole.Equals("EN", StringComparison.OrdinalIgnoreCase);
    }
  }

  /// <summary>
  /// Ignores the port role and hands the shared dictionary and the pair's connection list to
  /// FirstPortValue, which decides which value is returned.
  /// </summary>
  [global::System.Serializable]
  internal sealed class PortValueLookup : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.ArtifactScan.ArtifactScanLd.InConn>>, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>
  {
    public global::System.Collections.Generic.Dictionary<global::System.Tuple<int, string>, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>> portValues;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal PortValueLookup(global::System.Collections.Generic.Dictionary<global::System.Tuple<int, string>, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>> portValues) : base()
    {
      this.portValues = portValues;
    }

    public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue> Invoke(global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.ArtifactScan.ArtifactScanLd.InConn>> tupledArg)
    {
      string portRole = tupledArg.Item1;
      global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.ArtifactScan.ArtifactScanLd.InConn> conns = tupledArg.Item2;
      return global::Melronor.ArtifactScan.ArtifactScanLd.FirstPortValue(this.portValues, conns);
    }
  }

  /// <summary>
  /// A reference check against null is how None is detected, because F# represents None as null.
  /// Calling a member on the option here would throw for None.
  /// </summary>
  [global::System.Serializable]
  internal sealed class IsNoneOption : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>, bool>
  {
    internal static readonly global::Melronor.ArtifactScan.ArtifactScanLd.IsNoneOption Instance = new global::Melronor.ArtifactScan.ArtifactScanLd.IsNoneOption();

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IsNoneOption() : base()
    {
    }

    public override bool Invoke(global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue> option)
    {
      return object.ReferenceEquals((object)option, (object)null);
    }
  }

  /// <summary>
  /// Returns the option unchanged, for use where a projection function is required.
  /// </summary>
  [global::System.Serializable]
  internal sealed class IdentityOption : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue>>
  {
    internal static readonly global::Melronor.ArtifactScan.ArtifactScanLd.IdentityOption Instance = new global::Melronor.ArtifactScan.ArtifactScanLd.IdentityOption();

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IdentityOption() : base()
    {
    }

    public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue> Invoke(global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarValue> x)
    {
      return x;
    }
  }

  /// <summary>
  /// Turns a dictionary entry into a tuple, for example key 7 with value v becomes (7, v). The
  /// value itself is passed through, not rebuilt.
  /// </summary>
  [global::System.Serializable]
  internal sealed class KeyValueToTuple : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<int, global::Melronor.Ir.ScalarValue>, global::System.Tuple<int, global::Melronor.Ir.ScalarValue>>
  {
    internal static readonly global::Melronor.ArtifactScan.ArtifactScanLd.KeyValueToTuple Instance = new global::Melronor.ArtifactScan.ArtifactScanLd.KeyValueToTuple();

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal KeyValueToTuple() : base()
    {
    }

    public override global::System.Tuple<int, global::Melronor.Ir.ScalarValue> Invoke(global::System.Collections.Generic.KeyValuePair<int, global::Melronor.Ir.ScalarValue> kv)
    {
      return new global::System.Tuple<int, global::Melronor.Ir.ScalarValue>(kv.Key, kv.Value);
    }
  }
}
}

namespace PlantFeatures
{
  /// <summary>
  /// The static constructor fills both read-only collections once, on the first access to this
  /// class.
  /// </summary>
  internal static class IecTypeNames
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpSet<string> TypeNameSet;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<string> TypeNameList;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int InitCounter;

    static IecTypeNames()
    {
      // Nested Cons calls build the list from the tail inward, so it reads BOOL, INT, DINT, REAL,
      // LREAL, STRING in that order.
      IecTypeNames.TypeNameList = FSharpList<string>.Cons("BOOL", FSharpList<string>.Cons("INT", FSharpList<string>.Cons("DINT", FSharpList<string>.Cons("REAL", FSharpList<string>.Cons("LREAL", FSharpList<string>.Cons("STRING", FSharpList<string>.Empty))))));
      // The set's contents come from ArtifactScanLd.ScalarPrimitiveList, not from the list built
      // just above. That field must therefore be initialized before this constructor runs.
      IecTypeNames.TypeNameSet = new FSharpSet<string>((global::System.Collections.Generic.IEnumerable<string>)global::Melronor.ArtifactScan.ArtifactScanLd.ScalarPrimitiveList);
    }
  }
}
