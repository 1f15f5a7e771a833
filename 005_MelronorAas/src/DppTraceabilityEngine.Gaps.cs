using Microsoft.FSharp.Collections;

namespace Melronor.Aas
{
    public static partial class DppTraceabilityEngine
    {
        private static readonly object conceptSpecGate = new object();

        /// <summary>
        /// Registers the DPP concept specs with AasxSemantics once; later calls find the count set
        /// and do nothing.
        /// </summary>
        public static void ensureConceptSpecsRegistered()
        {
            lock (conceptSpecGate)
            {
                if (AasRepositoryHelpers.ConceptSpecCatalog.ConceptSpecCount == 0)
                {
                    AasxSemantics.registerExternalConceptSpecs(dppConceptSpecs);
                    AasRepositoryHelpers.ConceptSpecCatalog.ConceptSpecCount = dppConceptSpecs.Length;
                }
            }
        }
    }
}
