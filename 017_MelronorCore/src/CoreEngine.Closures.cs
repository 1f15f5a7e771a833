using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

// Closures that callers in CoreEngine.2x-8x name and that no file held under any name.
public static partial class CoreEngine
{
    /// <summary>One segment of a qualified reference: a known name whose indices are INT or IDENT tokens (dij).</summary>
    [Serializable]
    internal sealed class aeb : FSharpFunc<Tuple<Tok, FSharpList<Tok>>, bool>
    {
        internal static readonly aeb ecm = new aeb();

        public override bool Invoke(Tuple<Tok, FSharpList<Tok>> segment)
        {
            return isKnownNameToken(segment.Item1) && AllIndexTokensMatch(segment.Item2);
        }
    }

    /// <summary>A parsed reference segment as a guard-expression Segment (unquoted name, raw text, index texts).</summary>
    [Serializable]
    internal sealed class aeg : FSharpFunc<Tuple<Tok, FSharpList<Tok>>, GuardExpressions.Segment>
    {
        internal static readonly aeg ecq = new aeg();

        public override GuardExpressions.Segment Invoke(Tuple<Tok, FSharpList<Tok>> segment)
        {
            Tok token = segment.Item1;
            return new GuardExpressions.Segment(observeSegmentName(token), token.dup, ListModule.Map(TokDup.Instance, segment.Item2), expressionToken(token));
        }
    }

    /// <summary>A system other than item that declares a variable named field (dlz).</summary>
    [Serializable]
    internal sealed class aif : FSharpFunc<SystemDecl, bool>
    {
        public SystemDecl item;
        public string field;

        internal aif(SystemDecl item, string field)
        {
            this.item = item;
            this.field = field;
        }

        public override bool Invoke(SystemDecl s)
        {
            return !string.Equals(s.Name, item.Name) && HasVariable(s, field);
        }
    }
}
