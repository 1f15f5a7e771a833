using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanVendor
{
  /// <summary>
  /// The static types an FB body can see, in order: inputs, outputs, locals, then the externals
  /// in fbExt, which take their type from globalScopeTypes (an external missing there is an error).
  /// </summary>
  internal sealed partial class FunctionBlockPinTypeSequence
  {
    public override int GenerateNext(ref IEnumerable<Tuple<string, StaticVType>> next)
    {
      while (true)
      {
        switch (State)
        {
          case 0: @enum = ((IEnumerable<Tuple<string, string, ScalarValue>>)FunctionBlock.Inputs).GetEnumerator(); State = 1; break;
          case 1:
            if (@enum.MoveNext()) { current = new Tuple<string, StaticVType>(@enum.Current.Item1, toStaticVType(enumTypeNames, @enum.Current.Item2)); return 1; }
            enum0 = ((IEnumerable<Tuple<string, string, ScalarValue>>)FunctionBlock.Outputs).GetEnumerator(); State = 2; break;
          case 2:
            if (enum0.MoveNext()) { current = new Tuple<string, StaticVType>(enum0.Current.Item1, toStaticVType(enumTypeNames, enum0.Current.Item2)); return 1; }
            enum1 = ((IEnumerable<Tuple<string, string, ScalarValue>>)FunctionBlock.Locals).GetEnumerator(); State = 3; break;
          case 3:
            if (enum1.MoveNext()) { current = new Tuple<string, StaticVType>(enum1.Current.Item1, toStaticVType(enumTypeNames, enum1.Current.Item2)); return 1; }
            enum2 = ((IEnumerable<Tuple<string, string>>)fbExt).GetEnumerator(); State = 4; break;
          case 4:
            if (enum2.MoveNext())
            {
              FSharpOption<StaticVType> t = MapModule.TryFind(enum2.Current.Item1, globalScopeTypes);
              if (t == null) throw new InvalidOperationException("VENDOR_ST_UNDECLARED_SYMBOL: Undeclared VAR_EXTERNAL '" + enum2.Current.Item1 + "' in " + fbName);
              current = new Tuple<string, StaticVType>(enum2.Current.Item1, t.Value);
              return 1;
            }
            State = 5; break;
          default:
            current = null;
            return 0;
        }
      }
    }

    public override void Close() { State = 5; }

    public override bool CheckClose => false;

    public override Tuple<string, StaticVType> LastGenerated => current;

    public override IEnumerator<Tuple<string, StaticVType>> GetFreshEnumerator() =>
      new FunctionBlockPinTypeSequence(enumTypeNames, globalScopeTypes, fbExt, fbName, FunctionBlock, null, null, null, null, 0, null);
  }
}
