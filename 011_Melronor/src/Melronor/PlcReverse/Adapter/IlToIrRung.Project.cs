using System;
using System.Collections.Generic;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;

namespace Melronor.PlcReverse.Adapter
{
    public static partial class Step7IlToIrRung
    {
        /// <summary>Rungs of every program unit, in unit order; unsupported ops are warned about once per project.</summary>
        public static FSharpList<Tuple<string, FSharpList<Rung>>> convertProject(LsplcParseResult plc, List<string> warnings)
        {
            var seenOps = new HashSet<string>();
            var result = new List<Tuple<string, FSharpList<Rung>>>();
            foreach (ProgramUnitDef pou in plc.PouList)
            {
                Tuple<string, Rung[]> converted = convertPou(pou, seenOps, warnings);
                result.Add(new Tuple<string, FSharpList<Rung>>(converted.Item1, ListModule.OfArray(converted.Item2)));
            }
            return ListModule.OfSeq(result);
        }
    }

    public static partial class AbIlToIrRung
    {
        /// <summary>Rungs of every program unit, in unit order; unsupported ops are warned about once per project.</summary>
        public static FSharpList<Tuple<string, FSharpList<Rung>>> convertProject(LsplcParseResult plc, List<string> warnings)
        {
            var seenOps = new HashSet<string>();
            var result = new List<Tuple<string, FSharpList<Rung>>>();
            foreach (ProgramUnitDef pou in plc.PouList)
            {
                Tuple<string, Rung[]> converted = convertPou(pou, seenOps, warnings);
                result.Add(new Tuple<string, FSharpList<Rung>>(converted.Item1, ListModule.OfArray(converted.Item2)));
            }
            return ListModule.OfSeq(result);
        }
    }
}
