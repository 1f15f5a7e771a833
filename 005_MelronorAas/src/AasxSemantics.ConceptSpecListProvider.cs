/*
 * Declares a nested F# function object, typed to map unit to a list of string and ConceptSpec
 * pairs, exposed through one shared instance.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasxSemantics
{
    internal sealed partial class ConceptSpecListProvider : FSharpFunc<Unit, FSharpList<Tuple<string, ConceptSpec>>>
    {
        /// <summary>
        /// Created once during type initialization, so every caller that reads Instance gets the
        /// same object.
        /// </summary>
        internal static readonly ConceptSpecListProvider Instance = new ConceptSpecListProvider();
    }
}
