namespace Melronor.Aas
{
    using System;
    using System.Text.RegularExpressions;
    using Microsoft.FSharp.Core;

    public static partial class Ds2AasSubmodel1
    {
        /// <summary>
        /// Splits one piece of a name at its camel-case boundaries, so "SequenceControlData"
        /// gives "Sequence", "Control", "Data" and each word can be looked up in the abbreviation
        /// map. A piece with no boundary comes back whole.
        /// </summary>
        [Serializable]
        internal sealed class NameSplitter : FSharpFunc<string, string[]>
        {
            internal static readonly NameSplitter Instance = new NameSplitter();

            internal NameSplitter()
            {
            }

            public override string[] Invoke(string piece)
            {
                return Regex.Split(piece, "(?<=[a-z0-9])(?=[A-Z])");
            }
        }

        /// <summary>
        /// Keeps a word unless it is empty or one of the IEC stop words ("of", "the", ...),
        /// compared in lower case.
        /// </summary>
        [Serializable]
        internal sealed class NonEmptyWordFilter : FSharpFunc<string, bool>
        {
            internal static readonly NonEmptyWordFilter Instance = new NonEmptyWordFilter();

            internal NonEmptyWordFilter()
            {
            }

            public override bool Invoke(string w)
            {
                return w.Length > 0 && !iecStopWords.Contains(w.ToLowerInvariant());
            }
        }
    }
}
