/*
 * Holds the VUserFbDef record, which carries a name, three lists of string-string-ScalarValue
 * triples, a list of string pairs and a statement body, with field-by-field equality, ordering and
 * hashing. It also adds debugger views for three StructuredTextStatement kinds. Each view wraps
 * one statement object and shows that object's fields as properties. The rest are small curried
 * function wrappers that pass an int, a string and an optional StToken2 through to an inner
 * function, and two stateless predicates that test a token's Tag against 6.
 */
namespace Melronor.ArtifactScan;

using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

public static partial class ArtifactScanVendor
{
    internal abstract partial class StructuredTextStatement : IEquatable<StructuredTextStatement>, IStructuralEquatable, IComparable<StructuredTextStatement>, IComparable, IStructuralComparable
    {
        internal partial class SFbCall : StructuredTextStatement
        {
            /// <summary>
            /// Read-only access to the _outArgs string pairs. The mapping marks it as field 2 of
            /// statement kind 2, the same slot that FbCallProxy.outArgs reports.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            [DebuggerNonUserCode()]
            internal FSharpList<Tuple<string, string>> outArgs
            {
                [DebuggerNonUserCode()]
                get { return _outArgs; }
            }

        }

        /// <summary>
        /// Debugger view for SAssign. Its mapping numbers 0,0 and 0,1 tie its two properties to
        /// fields 0 and 1 of statement kind 0.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class AssignDebugView
        {
            /// <summary>
            /// Hidden from the debugger, so only the properties below appear and the wrapped
            /// statement is not shown a second time as a raw object.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal StructuredTextStatement.SAssign _obj;

            /// <summary>
            /// DynamicDependency keeps the fields and properties of StructuredTextStatement through
            /// trimming, so the fields this view reads are still there when it is used.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StructuredTextStatement))]
            [DebuggerNonUserCode()]
            public AssignDebugView(StructuredTextStatement.SAssign obj)
              { _obj = obj; }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode()]
            public string target => _obj._target;

            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            [DebuggerNonUserCode()]
            public VStExpr expr => _obj._expr;

        }

        /// <summary>
        /// Debugger view for IfStatement (kind 1). It shows the branch list, where each entry pairs
        /// a VStExpr with a statement list, and the separate else statement list.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class IfDebugView
        {
            /// <summary>
            /// Hidden like the other views' _obj, so the debugger lists only branches and elseBody.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal StructuredTextStatement.IfStatement _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StructuredTextStatement))]
            [DebuggerNonUserCode()]
            public IfDebugView(StructuredTextStatement.IfStatement obj)
              { _obj = obj; }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode()]
            public FSharpList<Tuple<VStExpr, FSharpList<StructuredTextStatement>>> branches => _obj._branches;

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode()]
            public FSharpList<StructuredTextStatement> elseBody => _obj._elseBody;

        }

        /// <summary>
        /// Debugger view for SFbCall (kind 2). It follows the same wrap-and-expose pattern for the
        /// call's three fields.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        internal class FbCallProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal StructuredTextStatement.SFbCall _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StructuredTextStatement))]
            [DebuggerNonUserCode()]
            public FbCallProxy(StructuredTextStatement.SFbCall obj)
              { _obj = obj; }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode()]
            public string instName => _obj._instName;

            /// <summary>
            /// Input arguments pair a string with an expression, while outArgs below pairs two
            /// strings, so outputs carry no expression.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [DebuggerNonUserCode()]
            public FSharpList<Tuple<string, VStExpr>> inArgs => _obj._inArgs;

            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            [DebuggerNonUserCode()]
            public FSharpList<Tuple<string, string>> outArgs => _obj._outArgs;

        }

    }

    /// <summary>
    /// The constructor sets all six fields together and the properties only read them. Equality,
    /// ordering and hashing all walk these fields, so a new field must be added to each of those
    /// members.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class VUserFbDef : IEquatable<VUserFbDef>, IStructuralEquatable, IComparable<VUserFbDef>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing store for Name. It is reached directly by the CompareTo, Equals and GetHashCode
        /// members.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string fbName2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, string, Melronor.Ir.ScalarValue>> inputs;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, string, Melronor.Ir.ScalarValue>> outputs;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, string, Melronor.Ir.ScalarValue>> locals;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, string>> subInstances;

        /// <summary>
        /// Backing store for Body. It is the first field folded into the hash and the last one
        /// compared by Equals.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<StructuredTextStatement> bodyStmts;

        /// <summary>
        /// The mapping indices 0 to 5 on these properties follow the constructor's parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal string Name
        {
            [DebuggerNonUserCode()]
            get { return fbName2; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal FSharpList<Tuple<string, string, Melronor.Ir.ScalarValue>> Inputs
        {
            [DebuggerNonUserCode()]
            get { return inputs; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        internal FSharpList<Tuple<string, string, Melronor.Ir.ScalarValue>> Outputs
        {
            [DebuggerNonUserCode()]
            get { return outputs; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        internal FSharpList<Tuple<string, string, Melronor.Ir.ScalarValue>> Locals
        {
            [DebuggerNonUserCode()]
            get { return locals; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        internal FSharpList<Tuple<string, string>> SubFbInstances
        {
            [DebuggerNonUserCode()]
            get { return subInstances; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        internal FSharpList<StructuredTextStatement> Body
        {
            [DebuggerNonUserCode()]
            get { return bodyStmts; }
        }

        /// <summary>
        /// Stores the arguments as given, with no copying and no null checks. A null list only
        /// fails later, when an instance method such as GetHashCode(comp) or CompareTo is called on
        /// it.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VUserFbDef))]
        internal VUserFbDef(string name, FSharpList<Tuple<string, string, Melronor.Ir.ScalarValue>> inputs, FSharpList<Tuple<string, string, Melronor.Ir.ScalarValue>> outputs, FSharpList<Tuple<string, string, Melronor.Ir.ScalarValue>> locals, FSharpList<Tuple<string, string>> subFbInstances, FSharpList<StructuredTextStatement> body)
        {
            fbName2 = name;
            this.inputs = inputs;
            this.outputs = outputs;
            this.locals = locals;
            subInstances = subFbInstances;
            bodyStmts = body;
        }

        /// <summary>
        /// Formats the whole record through the F# printf "%+A" structured format, so the text
        /// shows the record's fields.
        /// </summary>
        public override string ToString()
          { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VUserFbDef, string>>(
              new PrintfFormat<FSharpFunc<VUserFbDef, string>, Unit, string, string, VUserFbDef>("%+A")).Invoke(this); }

        /// <summary>
        /// Orders records by name first, using ordinal comparison, then by inputs using the F#
        /// generic comparer. Any remaining tie is settled by ArtifactScanVendor.kgi. For example,
        /// "Alpha" against "beta" compares 'A' (65) with 'b' (98), so the result is negative:
        /// uppercase names sort before lowercase ones.
        /// </summary>
        public int CompareTo(VUserFbDef obj)
        {
            // A non-null record compared with null returns 1, so null sorts first.
            if (this != null)
              { if (obj != null)
                  { IComparer comparer = LanguagePrimitives.GenericComparer;
                    int nameResult = string.CompareOrdinal(fbName2, obj.fbName2);
                    // The raw ordinal result is returned as it is rather than being reduced to -1
                    // or 1, so callers should test only its sign.
                    if (nameResult < 0) { return nameResult; } else if (nameResult > 0) { return nameResult; }
                    int inputsResult = inputs.CompareTo(obj.inputs, comparer);
                    if (inputsResult < 0) { return inputsResult; } else if (inputsResult > 0) { return inputsResult; }
                    // Reached only when both the names and the inputs compare equal.
                    return ArtifactScanVendor.kgi(this, obj, null); }
                else
                  { return 1; } }
            else if (obj != null) { return -1; }
            else { return 0; }
        }

        /// <summary>
        /// A non-VUserFbDef argument throws InvalidCastException from the cast. A null argument
        /// casts to null and yields 1.
        /// </summary>
        public int CompareTo(object obj)
          { return CompareTo((VUserFbDef) obj); }

        /// <summary>
        /// Same order as the typed overload, except that the caller's comparer is used for inputs
        /// instead of the generic comparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            VUserFbDef other = (VUserFbDef)obj;
            if (this != null)
              { if ((VUserFbDef)obj != null)
                  { int nameResult = string.CompareOrdinal(fbName2, other.fbName2);
                    if (nameResult < 0) { return nameResult; } else if (nameResult > 0) { return nameResult; }
                    int inputsResult = inputs.CompareTo(other.inputs, comp);
                    // Only a negative inputs result returns here. A zero or positive result goes
                    // to kgj together with the comparer, and kgj produces the final answer.
                    if (inputsResult < 0) { return inputsResult; }
                    return ArtifactScanVendor.kgj(comp, this, other, inputsResult, null); }
                else
                  { return 1; } }
            else if ((VUserFbDef)obj != null) { return -1; }
            else { return 0; }
        }

        /// <summary>
        /// Folds the field hashes in reverse declaration order, body first and name last. Each step
        /// is hash = -1640531527 + fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2), so every
        /// earlier field affects the later ones. For example, when the running hash is 4, the
        /// shifts add 256 + 1 = 257 before the next field's hash and the constant are added.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
              { int hash = 0;
                // Because hash starts at 0, both shift terms are 0 here, and the first value is
                // just the constant plus the body's hash.
                hash = -1640531527 + (bodyStmts.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (subInstances.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (locals.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (outputs.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (inputs.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                int seed = -1640531527;
                string name = fbName2;
                int nameHash;
                // A null name contributes 0 instead of throwing.
                if (name == null) { nameHash = 0; }
                else { nameHash = ((object)name).GetHashCode(); }
                hash = seed + (nameHash + ((hash << 6) + (hash >> 2)));
                return hash; }
            else { return 0; }
        }

        /// <summary>
        /// The parameterless hash uses the F# generic equality comparer, which gives the same
        /// result as passing that comparer to the overload above.
        /// </summary>
        public sealed override int GetHashCode() { return GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

        /// <summary>
        /// Comparer-driven equality is handed to FbDefEquals, whereas the typed Equals below uses
        /// its own field-by-field chain, so a change to one path should be mirrored in the other.
        /// </summary>
        internal bool Equals(VUserFbDef obj, IEqualityComparer comp)
        {
            if (this != null)
              { return ArtifactScanVendor.FbDefEquals(this, obj, comp, null); }
            else { return !(obj != null); }
        }

        /// <summary>
        /// Returns false for null or for any object that is not a VUserFbDef, and never casts.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
          { VUserFbDef self = this; var other = obj as VUserFbDef; if (other != null) { return self.Equals(other, comp); } else { return false; } }

        /// <summary>
        /// Compares fields in declaration order and stops at the first mismatch. The name uses the
        /// static string.Equals, which is ordinal and treats two null names as equal.
        /// </summary>
        public bool Equals(VUserFbDef obj)
        {
            // Returns false when obj is null.
            if (this != null)
              { if (obj != null)
                  { if (string.Equals(fbName2, obj.fbName2))
                      { if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, Melronor.Ir.ScalarValue>>>(inputs, obj.inputs))
                          { if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, Melronor.Ir.ScalarValue>>>(outputs, obj.outputs))
                              { if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string, Melronor.Ir.ScalarValue>>>(locals, obj.locals))
                                  { if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, string>>>(subInstances, obj.subInstances))
                                      { return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<StructuredTextStatement>>(bodyStmts, obj.bodyStmts); }
                                    else { return false; } }
                                else { return false; } }
                            else { return false; } }
                        else { return false; } }
                    else { return false; } }
                else { return false; } }
            else { return !(obj != null); }
        }

        /// <summary>
        /// Routes through the typed Equals, not the comparer-based path, so it agrees with the
        /// parameterless GetHashCode.
        /// </summary>
        public sealed override bool Equals(object obj)
          { var other = obj as VUserFbDef; if (other != null) { return Equals(other); } else { return false; } }

    }

    /// <summary>
    /// Final stage of IntToOptionTokFunc. It passes the optional token straight to Inner and
    /// returns Inner's string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class OptionTokToStringFunc : FSharpFunc<FSharpOption<StToken2>, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpOption<StToken2>, string> Inner;

        [DebuggerNonUserCode()]
        internal OptionTokToStringFunc(FSharpFunc<FSharpOption<StToken2>, string> inner)
        { Inner = inner; }

        public override string Invoke(FSharpOption<StToken2> token)
        { return Inner.Invoke(token); }

    }

    /// <summary>
    /// Curried wrapper over an int-then-token function. Applying the int calls Inner once and wraps
    /// the partial function it returns.
    /// </summary>
    [Serializable]
    internal sealed class IntToOptionTokFunc : FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>> Inner;

        [DebuggerNonUserCode()]
        internal IntToOptionTokFunc(FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>> inner)
        { Inner = inner; }

        public override FSharpFunc<FSharpOption<StToken2>, string> Invoke(int value)
        {
            // Inner runs as soon as the int is supplied, so any work it does at this stage happens
            // before a token is given.
            var next = Inner.Invoke(value);
            // The wrapping adds no behaviour, because OptionTokToStringFunc only forwards to the
            // partial function.
            return new OptionTokToStringFunc(next);
        }

    }

    /// <summary>
    /// Last stage of the ExpectedTokenFormatter chain. It forwards the token to the partially
    /// applied Inner.
    /// </summary>
    [Serializable]
    internal sealed class OptionTokStringFunc : FSharpFunc<FSharpOption<StToken2>, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpOption<StToken2>, string> Inner;

        [DebuggerNonUserCode()]
        internal OptionTokStringFunc(FSharpFunc<FSharpOption<StToken2>, string> inner)
        { Inner = inner; }

        public override string Invoke(FSharpOption<StToken2> token)
        { return Inner.Invoke(token); }

    }

    /// <summary>
    /// Middle stage of the chain. It applies the string to Inner and wraps the result so that a
    /// token can be supplied next.
    /// </summary>
    [Serializable]
    internal sealed class StringToOptionTokFunc : FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>> Inner;

        [DebuggerNonUserCode()]
        internal StringToOptionTokFunc(FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>> inner)
        { Inner = inner; }

        public override FSharpFunc<FSharpOption<StToken2>, string> Invoke(string text)
        {
            var next = Inner.Invoke(text);
            return new OptionTokStringFunc(next);
        }

    }

    /// <summary>
    /// Three-argument curried wrapper over int, then string, then optional token. Each stage
    /// forwards to Inner and rewraps the result. For example, calling Invoke(3), then Invoke("x"),
    /// then Invoke(None) returns exactly what Inner.Invoke(3).Invoke("x").Invoke(None) returns.
    /// </summary>
    [Serializable]
    internal sealed class ExpectedTokenFormatter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>>> Inner;

        [DebuggerNonUserCode()]
        internal ExpectedTokenFormatter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>>> inner)
        { Inner = inner; }

        public override FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>> Invoke(int value)
        {
            // Inner is applied to the int right away, and its partial result is what the later
            // stages forward to.
            var next = Inner.Invoke(value);
            return new StringToOptionTokFunc(next);
        }

    }

    /// <summary>
    /// Stateless predicate that is true exactly when the token's Tag equals 6. The shared Instance
    /// can be reused freely, since nothing is stored.
    /// </summary>
    [Serializable]
    internal sealed class TagSixTest : FSharpFunc<StToken2, bool>
    {
        [DebuggerNonUserCode()]
        internal TagSixTest() { }

        public override bool Invoke(StToken2 token)
        {
            if (token.Tag == 6) { return true; }
            else { return false; }
        }

        internal static readonly TagSixTest Instance = new TagSixTest();

    }

    /// <summary>
    /// Performs the same Tag == 6 test as TagSixTest, so the Instance of either type gives
    /// identical answers for every token.
    /// </summary>
    [Serializable]
    internal sealed class TagSixCheck : FSharpFunc<StToken2, bool>
    {
        [DebuggerNonUserCode()]
        internal TagSixCheck() { }

        public override bool Invoke(StToken2 token)
        {
            if (token.Tag == 6) { return true; }
            else { return false; }
        }

        internal static readonly TagSixCheck Instance = new TagSixCheck();

    }

    /// <summary>
    /// Forwards an optional token to Inner and returns its string, in the same way as
    /// OptionTokToStringFunc.
    /// </summary>
    [Serializable]
    internal sealed class OptionTokStringThunk : FSharpFunc<FSharpOption<StToken2>, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpOption<StToken2>, string> Inner;

        [DebuggerNonUserCode()]
        internal OptionTokStringThunk(FSharpFunc<FSharpOption<StToken2>, string> inner)
        { Inner = inner; }

        public override string Invoke(FSharpOption<StToken2> token)
        { return Inner.Invoke(token); }

    }

    [Serializable]
    internal sealed partial class IntOptionTokStringThunk : FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>>
    {
        /// <summary>
        /// The int-then-token function that IntOptionTokStringThunk wraps.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>> Inner;

    }
}
