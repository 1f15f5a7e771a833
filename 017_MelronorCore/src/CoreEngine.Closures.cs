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

    /// <summary>The scalar type a product field declares ("int32 = 0" gives Int32), via expressionScalarType.</summary>
    [Serializable]
    internal sealed class FieldScalarTypeOf : FSharpFunc<ProductField, FSharpOption<GuardExpressions.ScalarType>>
    {
        internal static readonly FieldScalarTypeOf Instance = new FieldScalarTypeOf();

        public override FSharpOption<GuardExpressions.ScalarType> Invoke(ProductField field)
        {
            return expressionScalarType(field.TypeName);
        }
    }

    [Serializable]
    internal sealed class HasScalarType : FSharpFunc<FSharpOption<GuardExpressions.ScalarType>, bool>
    {
        internal static readonly HasScalarType Instance = new HasScalarType();

        public override bool Invoke(FSharpOption<GuardExpressions.ScalarType> type)
        {
            return type != null;
        }
    }

    /// <summary>Identity chooser: keeps the types that are present.</summary>
    [Serializable]
    internal sealed class ScalarTypeOf : FSharpFunc<FSharpOption<GuardExpressions.ScalarType>, FSharpOption<GuardExpressions.ScalarType>>
    {
        internal static readonly ScalarTypeOf Instance = new ScalarTypeOf();

        public override FSharpOption<GuardExpressions.ScalarType> Invoke(FSharpOption<GuardExpressions.ScalarType> type)
        {
            return type;
        }
    }

    /// <summary>The reference whose first token stands where the diagnostic starts.</summary>
    [Serializable]
    internal sealed class ReferenceMatchesDiagnostic : FSharpFunc<GuardExpressions.Reference, bool>
    {
        public Diagnostic diagnostic;

        internal ReferenceMatchesDiagnostic(Diagnostic diagnostic)
        {
            this.diagnostic = diagnostic;
        }

        public override bool Invoke(GuardExpressions.Reference reference)
        {
            return reference.Token.Line == diagnostic.Line && reference.Token.Column == diagnostic.Column;
        }
    }

    /// <summary>A diagnostic that starts inside the span start..finish (line, column pairs).</summary>
    [Serializable]
    internal sealed class akc : FSharpFunc<Diagnostic, bool>
    {
        public Tuple<int, int> start;
        public Tuple<int, int> finish;

        internal akc(Tuple<int, int> start, Tuple<int, int> finish)
        {
            this.start = start;
            this.finish = finish;
        }

        public override bool Invoke(Diagnostic d)
        {
            Tuple<int, int> at = new Tuple<int, int>(d.Line, d.Column);
            return LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(at, start) >= 0 && LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(at, finish) <= 0;
        }
    }

    /// <summary>The key of a group that holds more than one element.</summary>
    [Serializable]
    internal sealed class akd<T> : FSharpFunc<Tuple<T, FSharpList<T>>, FSharpOption<T>>
    {
        internal static readonly akd<T> edi = new akd<T>();

        public override FSharpOption<T> Invoke(Tuple<T, FSharpList<T>> group)
        {
            return group.Item2.Length > 1 ? FSharpOption<T>.Some(group.Item1) : null;
        }
    }

    [Serializable]
    internal sealed class ake<T> : FSharpFunc<T, T>
    {
        internal static readonly ake<T> edj = new ake<T>();

        public override T Invoke(T x)
        {
            return x;
        }
    }

    [Serializable]
    internal sealed class akh : FSharpFunc<VariableDecl, string>
    {
        internal static readonly akh edm = new akh();

        public override string Invoke(VariableDecl v)
        {
            return v.Name;
        }
    }

    [Serializable]
    internal sealed class aki : FSharpFunc<ObserveDecl, string>
    {
        internal static readonly aki edn = new aki();

        public override string Invoke(ObserveDecl o)
        {
            return o.Name;
        }
    }

    /// <summary>
    /// A reference that names a duplicated declaration: "variable.x" with x among the duplicated
    /// variables, or a bare name among the duplicated observes or works.
    /// </summary>
    [Serializable]
    internal sealed class akl : FSharpFunc<GuardExpressions.Reference, bool>
    {
        public SdfDocument rawSdf;
        public FSharpRef<FSharpSet<string>> duplicateVariables;
        public FSharpRef<FSharpSet<string>> duplicateObserves;
        public FSharpRef<FSharpSet<string>> duplicateWorks;

        internal akl(SdfDocument rawSdf, FSharpRef<FSharpSet<string>> duplicateVariables, FSharpRef<FSharpSet<string>> duplicateObserves, FSharpRef<FSharpSet<string>> duplicateWorks)
        {
            this.rawSdf = rawSdf;
            this.duplicateVariables = duplicateVariables;
            this.duplicateObserves = duplicateObserves;
            this.duplicateWorks = duplicateWorks;
        }

        public override bool Invoke(GuardExpressions.Reference reference)
        {
            FSharpList<GuardExpressions.Segment> segments = reference.Segments;
            if (segments.Length == 1)
                return duplicateObserves.contents.Contains(segments.Head.Name) || duplicateWorks.contents.Contains(segments.Head.Name);
            if (segments.Length == 2 && string.Equals(segments.Head.Name, "variable"))
                return duplicateVariables.contents.Contains(segments.Tail.Head.Name);
            return false;
        }
    }

    [Serializable]
    internal sealed class akr<T> : FSharpFunc<T, string>
    {
        internal static readonly akr<T> edo = new akr<T>();

        public override string Invoke(T x)
        {
            return x.ToString();
        }
    }
}
