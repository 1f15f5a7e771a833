using System.IO;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class OmronSysmacAdapter
    {
        /// <summary>
        /// A Sysmac project file (.smc2/.csm2/.slr). Its container layout is not known here, so
        /// the file is refused with a CAPABILITY_UNSUPPORTED reason through the parse error path.
        /// </summary>
        internal static FSharpResult<LsplcParseResult, string> ParseSysmacFile(string path, Unit unitVar)
        {
            return FSharpResult<LsplcParseResult, string>.NewError("CAPABILITY_UNSUPPORTED: Sysmac 프로젝트 구성은 해석되지 않았습니다: " + Path.GetFileName(path));
        }
    }
}
