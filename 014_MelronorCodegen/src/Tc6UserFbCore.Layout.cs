using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PowerSource = System.Tuple<int, Microsoft.FSharp.Core.FSharpOption<string>>;

namespace Melronor.Codegen
{
    public static partial class Tc6UserFbCore
    {
        /// <summary>
        /// A drawn power branch: the sources that feed the next element, its right edge and its
        /// bottom edge.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.RecordType)]
        [Serializable]
        internal sealed class PowerBranchResult
        {
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public FSharpList<PowerSource> sources { get; }
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int rightX { get; }
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int bottomY { get; }

            public PowerBranchResult(FSharpList<PowerSource> sources, int rightX, int bottomY)
            {
                this.sources = sources;
                this.rightX = rightX;
                this.bottomY = bottomY;
            }
        }

        /// <summary>
        /// A rendered LD body: the XML of its elements, the number of logic rungs and the last
        /// localId handed out.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.RecordType)]
        [Serializable]
        public sealed class Tc6RenderedLdBody
        {
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string xmlText { get; }
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int logicRungs { get; }
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int lastLocalId { get; }

            public Tc6RenderedLdBody(string xmlText, int logicRungs, int lastLocalId)
            {
                this.xmlText = xmlText;
                this.logicRungs = logicRungs;
                this.lastLocalId = lastLocalId;
            }
        }

        /// <summary>
        /// Positions must stay within the 31500 limit that switches a body to compact spacing.
        /// In a compact body a row that would cross it starts a new column: the vertical cursor
        /// goes back to the top row (20) and the column offset moves right by one column pitch.
        /// A body that fits is left as it is.
        /// </summary>
        internal static void EnsureRowFits(bool isFc, FSharpRef<int> yCursor, FSharpRef<int> colOffsetX, int rowH)
        {
            if (isFc && yCursor.contents + rowH > 31500)
            {
                colOffsetX.contents = colOffsetX.contents + 2000;
                yCursor.contents = 20;
            }
        }

        /// <summary>A global the main program uses, so it is declared there as external.</summary>
        [Serializable]
        internal sealed class GlobalUsageFilter : FSharpFunc<VendorGlobalSym, bool>
        {
            public VendorUserFbProgram prog;

            internal GlobalUsageFilter(VendorUserFbProgram prog)
            {
                this.prog = prog;
            }

            public override bool Invoke(VendorGlobalSym g)
            {
                return SetModule.Contains(g.Name, prog.ExternalsUsed);
            }
        }
    }
}
