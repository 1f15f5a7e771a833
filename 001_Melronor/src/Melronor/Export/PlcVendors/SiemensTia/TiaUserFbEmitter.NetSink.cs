using System;
using System.Collections;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.SiemensTia
{
  // The union cases and equality of NetSink, the int forwarder field of IntPartialAdapter and the
  // local-variable prefixer of toTiaLocalScl.
  public static partial class TiaUserFbEmitter
  {
    internal abstract partial class NetSink
    {
      /// <summary>Case 0: a named input pin of a part.</summary>
      [Serializable]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class PinSink : TiaUserFbEmitter.NetSink
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _partUid;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _portName;

        [DebuggerNonUserCode]
        internal PinSink(int _partUid, string _portName)
        {
          this._partUid = _partUid;
          this._portName = _portName;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        internal int partUid => _partUid;

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        internal string portName => _portName;
      }

      /// <summary>Case 1: a variable access (an output written to an operand).</summary>
      [Serializable]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class IdentSink : TiaUserFbEmitter.NetSink
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _identUid;

        [DebuggerNonUserCode]
        internal IdentSink(int _identUid)
        {
          this._identUid = _identUid;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        internal int identUid => _identUid;
      }

      /// <summary>Case 2: an output left open.</summary>
      [Serializable]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class _OpenSink : TiaUserFbEmitter.NetSink
      {
        [DebuggerNonUserCode]
        internal _OpenSink()
        {
        }
      }

      internal bool Equals(TiaUserFbEmitter.NetSink obj, IEqualityComparer comp)
      {
        if ((object) this == null)
          return (object) obj == null;
        if ((object) obj == null || this.Tag != obj.Tag)
          return false;
        if (this is TiaUserFbEmitter.NetSink.PinSink pinSink)
        {
          var other = (TiaUserFbEmitter.NetSink.PinSink) obj;
          return pinSink._partUid == other._partUid && string.Equals(pinSink._portName, other._portName);
        }
        if (this is TiaUserFbEmitter.NetSink.IdentSink identSink)
          return identSink._identUid == ((TiaUserFbEmitter.NetSink.IdentSink) obj)._identUid;
        return true;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        return obj is TiaUserFbEmitter.NetSink netSink && this.Equals(netSink, comp);
      }

      public bool Equals(TiaUserFbEmitter.NetSink obj)
      {
        return this.Equals(obj, LanguagePrimitives.GenericEqualityComparer);
      }

      public override bool Equals(object obj)
      {
        return obj is TiaUserFbEmitter.NetSink netSink && this.Equals(netSink);
      }
    }

    internal sealed partial class IntPartialAdapter
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> Inner;
    }

    /// <summary>
    /// Gives an FB body identifier the SCL local prefix "#", so the SCL parser reads it as a
    /// local variable. Keywords, names already after '#', member names after '.' and quoted
    /// names stay as they are.
    /// </summary>
    [Serializable]
    internal sealed class HashPrefixMatcher
    {
      internal readonly string line;

      internal HashPrefixMatcher(string line)
      {
        this.line = line;
      }

      internal string Invoke(Match m)
      {
        string name = m.Groups[1].Value;
        if (sclLocalKeywords.Contains(name))
          return m.Value;
        if (m.Index > 0)
        {
          char prev = line[m.Index - 1];
          if (prev == '#' || prev == '.' || prev == '"')
            return m.Value;
        }
        return "#" + name;
      }
    }

    /// <summary>
    /// One contact in series: the BOOL operand is read through a variable access, the contact is
    /// negated when it is not normally open, and its "out" pin is the next source.
    /// </summary>
    internal static TiaUserFbEmitter.NetSource bgh(FSharpFunc<Unit, int> allocUid, FSharpFunc<string, FSharpFunc<string, int>> addAccess, FSharpFunc<string, Unit> addPart, FSharpFunc<TiaUserFbEmitter.NetSource, FSharpFunc<TiaUserFbEmitter.NetSink, Unit>> addWire, TiaUserFbEmitter.NetSource inSrc, bool isNo, string sym)
    {
      int accUid = FSharpFunc<string, string>.InvokeFast(addAccess, sym, "BOOL");
      int uid = allocUid.Invoke(null);
      addPart.Invoke(isNo
        ? "                <Part Name=\"Contact\" UId=\"" + uid + "\"/>"
        : "                <Part Name=\"Contact\" UId=\"" + uid + "\">\n                  <Negated Name=\"operand\"/>\n                </Part>");
      FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, inSrc, TiaUserFbEmitter.NetSink.NewPinSink(uid, "in"));
      FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, TiaUserFbEmitter.NetSource.NewIdentSrc(accUid), TiaUserFbEmitter.NetSink.NewPinSink(uid, "operand"));
      return TiaUserFbEmitter.NetSource.NewPinSrc(uid, "out");
    }
  }
}

namespace Melronor.Export.PlcVendors.SiemensTia
{
  public static partial class TiaUserFbEmitter
  {
    internal sealed partial class BoolTreeRouter
    {
      public FlgNetRoutineBuilder RoutineBuilder;

      public FSharpFunc<Unit, int> allocUid;

      public FSharpFunc<string, FSharpFunc<string, int>> addAccess;

      public FSharpFunc<string, Unit> addPart;

      public FSharpFunc<NetSource, FSharpFunc<NetSink, Unit>> addWire;
    }
  }
}
