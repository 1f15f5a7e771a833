/*
 * Splits Boolean logic into numbered groups for PLC output. OrChunkReducer and AndChunkReducer
 * each take a zero-based group index and a chunk of scalar expressions. Each declares one local
 * BOOL group variable through AddPlcVariable, then adds one ASSIGN rung through AddPlcRung that
 * writes the chunk's OR or AND into it, and returns a BOOL bound reference to that variable. Both
 * reducers hold the caller's usedNames set, variable list and rung list, so every group call works
 * on the same shared program state, and group numbers in names and labels are one-based. The
 * PrefixFormat/IndexFormat pairs are curried string-then-int adapters over printf-style
 * formatters, while BoolReferenceFactory and OptionIdentity are field-less function objects with
 * one shared instance each.
 */
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
    internal sealed partial class IndexFormatOne : FSharpFunc<int, string>
    {
      /// <summary>
      /// Formatter that already has its string argument applied and still waits for the integer.
      /// </summary>
      public FSharpFunc<int, string> IndexFunc;

      /// <summary>
      /// Only stores the partly applied formatter; nothing is checked, so a null here surfaces only
      /// when Invoke runs.
      /// </summary>
      internal IndexFormatOne(FSharpFunc<int, string> indexFunc)
      {
        this.IndexFunc = indexFunc;
      }

        /// <summary>
        /// Supplies the integer, which is the last argument, and returns the finished text from the
        /// wrapped formatter.
        /// </summary>
        public override string Invoke(int arg20)
        {
            return this.IndexFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Curried string-then-int adapter. Applying the string gives an IndexFormatOne that waits for
    /// the integer, so InvokeFast with a string and an int yields the same text as
    /// PrefixFunc(s)(n).
    /// </summary>
    [global::System.Serializable]
    internal sealed class MulOverflowLabel : FSharpFunc<string, FSharpFunc<int, string>>
    {
        /// <summary>
        /// The wrapped curried formatter, applied to the string on every Invoke.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PrefixFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal MulOverflowLabel(FSharpFunc<string, FSharpFunc<int, string>> prefixFunc)
        {
            this.PrefixFunc = prefixFunc;
        }

        /// <summary>
        /// Applies only the string now and defers the integer by wrapping the partial result, so
        /// the integer can be supplied later or many times.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> indexFunc = this.PrefixFunc.Invoke(arg10);
            return new IndexFormatOne(indexFunc);
        }
    }

    /// <summary>
    /// Integer half of a PrefixFormatTwo application, built the same way as IndexFormatOne.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexFormatTwo : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> IndexFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexFormatTwo(FSharpFunc<int, string> indexFunc)
        {
            this.IndexFunc = indexFunc;
        }

        /// <summary>
        /// Forwards the integer to the already string-applied formatter and returns its text.
        /// </summary>
        public override string Invoke(int arg20)
        {
            return this.IndexFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Same shape as MulOverflowLabel: the string goes in first and an IndexFormatTwo comes back
    /// for the integer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PrefixFormatTwo : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PrefixFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PrefixFormatTwo(FSharpFunc<string, FSharpFunc<int, string>> prefixFunc)
        {
            this.PrefixFunc = prefixFunc;
        }

        /// <summary>
        /// Partial application on the string only; the result is not formatted until the integer
        /// arrives.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> indexFunc = this.PrefixFunc.Invoke(arg10);
            return new IndexFormatTwo(indexFunc);
        }
    }

    /// <summary>
    /// Integer half of a PrefixFormatThree application.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexFormatThree : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> IndexFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexFormatThree(FSharpFunc<int, string> indexFunc)
        {
            this.IndexFunc = indexFunc;
        }

        public override string Invoke(int arg20)
        {
            return this.IndexFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Curried adapter that returns IndexFormatThree after the string is applied.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PrefixFormatThree : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PrefixFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PrefixFormatThree(FSharpFunc<string, FSharpFunc<int, string>> prefixFunc)
        {
            this.PrefixFunc = prefixFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> indexFunc = this.PrefixFunc.Invoke(arg10);
            return new IndexFormatThree(indexFunc);
        }
    }

    /// <summary>
    /// Integer half of a PrefixFormatFour application.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexFormatFour : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> IndexFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexFormatFour(FSharpFunc<int, string> indexFunc)
        {
            this.IndexFunc = indexFunc;
        }

        public override string Invoke(int arg20)
        {
            return this.IndexFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Curried adapter that returns IndexFormatFour after the string is applied.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PrefixFormatFour : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PrefixFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PrefixFormatFour(FSharpFunc<string, FSharpFunc<int, string>> prefixFunc)
        {
            this.PrefixFunc = prefixFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> indexFunc = this.PrefixFunc.Invoke(arg10);
            return new IndexFormatFour(indexFunc);
        }
    }

    /// <summary>
    /// Maps a variable name to a Boolean-kind bound reference typed "BOOL", the same expression
    /// shape the two reducers return for their group variables.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoolReferenceFactory : FSharpFunc<string, ScalarExpression>
    {
        public override ScalarExpression Invoke(string name)
        {
            // The name is used as given; nothing here checks whether such a variable exists.
            return ScalarExpression.NewScalarBoundReference(name, ScalarKind.BooleanKind, "BOOL");
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal BoolReferenceFactory()
        {
        }

        /// <summary>
        /// One shared instance is enough because the type has no fields and its result depends only
        /// on the argument.
        /// </summary>
        internal static readonly BoolReferenceFactory BoolReferenceInstance = new BoolReferenceFactory();
    }

    /// <summary>
    /// Identity function over an optional string: whatever option comes in, None included, goes out
    /// as the same value.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OptionIdentity : FSharpFunc<FSharpOption<string>, FSharpOption<string>>
    {
        public override FSharpOption<string> Invoke(FSharpOption<string> x)
        {
            return x;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal OptionIdentity()
        {
        }

        /// <summary>
        /// Shared single instance, as with BoolReferenceFactory, since the type holds no state.
        /// </summary>
        internal static readonly OptionIdentity IdentityInstance = new OptionIdentity();
    }

    /// <summary>
    /// Integer half of PrefixFormatFive, which OrChunkReducer uses to build the group variable
    /// name.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexFormatFive : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> IndexFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexFormatFive(FSharpFunc<int, string> indexFunc)
        {
            this.IndexFunc = indexFunc;
        }

        public override string Invoke(int arg20)
        {
            return this.IndexFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Used by OrChunkReducer to turn prefix and the one-based group number into the variable name.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PrefixFormatFive : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PrefixFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PrefixFormatFive(FSharpFunc<string, FSharpFunc<int, string>> prefixFunc)
        {
            this.PrefixFunc = prefixFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> indexFunc = this.PrefixFunc.Invoke(arg10);
            return new IndexFormatFive(indexFunc);
        }
    }

    /// <summary>
    /// Integer half of PrefixFormatSix, which builds the OR group variable's label.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexFormatSix : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> IndexFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexFormatSix(FSharpFunc<int, string> indexFunc)
        {
            this.IndexFunc = indexFunc;
        }

        public override string Invoke(int arg20)
        {
            return this.IndexFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Used by OrChunkReducer to turn labelPrefix and the group number into the variable label.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PrefixFormatSix : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PrefixFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PrefixFormatSix(FSharpFunc<string, FSharpFunc<int, string>> prefixFunc)
        {
            this.PrefixFunc = prefixFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> indexFunc = this.PrefixFunc.Invoke(arg10);
            return new IndexFormatSix(indexFunc);
        }
    }

    /// <summary>
    /// Integer half of PrefixFormatSeven, which builds the OR group rung's label.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexFormatSeven : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> IndexFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexFormatSeven(FSharpFunc<int, string> indexFunc)
        {
            this.IndexFunc = indexFunc;
        }

        public override string Invoke(int arg20)
        {
            return this.IndexFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Used by OrChunkReducer to turn labelPrefix and the group number into the rung label.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PrefixFormatSeven : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PrefixFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PrefixFormatSeven(FSharpFunc<string, FSharpFunc<int, string>> prefixFunc)
        {
            this.PrefixFunc = prefixFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> indexFunc = this.PrefixFunc.Invoke(arg10);
            return new IndexFormatSeven(indexFunc);
        }
    }

    /// <summary>
    /// Two-argument function that receives a group index and a chunk. It emits one OR group
    /// variable and its assigning rung, then returns a Boolean reference standing for the whole
    /// chunk.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OrChunkReducer : OptimizedClosures.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.ScalarExpression>, Melronor.Ir.ScalarExpression>
    {
        /// <summary>
        /// Name set shared with the caller and handed to AddPlcVariable on every call, together
        /// with vars.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.HashSet<string> usedNames;

        /// <summary>
        /// Variable declaration list shared with the caller; each Invoke passes it to
        /// AddPlcVariable.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.List<PlcVarSpec> vars;

        /// <summary>
        /// Rung list shared with the caller; each Invoke passes it to AddPlcRung after the variable
        /// for that group is declared.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.List<PlcRungSpec> rungs;

        /// <summary>
        /// Stage name passed unchanged to AddPlcRung for every group rung.
        /// </summary>
        public string stage;

        /// <summary>
        /// Base of each group variable name. It is also passed unchanged to AddPlcVariable right
        /// after the "local" scope argument.
        /// </summary>
        public string prefix;

        /// <summary>
        /// Leading text of both the variable label and the rung label.
        /// </summary>
        public string labelPrefix;

        /// <summary>
        /// Keeps references to the shared collections and the three strings; no variables or rungs
        /// are created until Invoke.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal OrChunkReducer(global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<PlcVarSpec> vars, global::System.Collections.Generic.List<PlcRungSpec> rungs, string stage, string prefix, string labelPrefix)
        {
            this.usedNames = usedNames;
            this.vars = vars;
            this.rungs = rungs;
            this.stage = stage;
            this.prefix = prefix;
            this.labelPrefix = labelPrefix;
        }

        /// <summary>
        /// grpIdx is zero-based, and each call adds exactly one variable request and one rung for
        /// this chunk.
        /// </summary>
        public override ScalarExpression Invoke(int grpIdx, Microsoft.FSharp.Collections.FSharpList<ScalarExpression> chunk)
        {
            global::System.Collections.Generic.HashSet<string> usedNames = this.usedNames;
            global::System.Collections.Generic.List<PlcVarSpec> vars = this.vars;
            string clo2;
            // Builds a curried "%s_GRP_%d" formatter; PrefixFormatFive plus InvokeFast feed prefix
            // and then grpIdx + 1. For example, prefix "ALM" and grpIdx 0 give "ALM_GRP_1", and
            // grpIdx 2 gives "ALM_GRP_3".
            FSharpFunc<string, FSharpFunc<int, string>> clo1 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>("%s_GRP_%d"));
            string item3 = FSharpFunc<string, int>.InvokeFast<string>(new PrefixFormatFive(clo1), this.prefix, grpIdx + 1);
            string item2 = "BOOL";
            // FALSE is the neutral value of OR, so before the rung writes it the group variable
            // reads as if no input in the chunk were true.
            string item = "FALSE";
            // Group variables are requested with local scope.
            string item4 = "local";
            string item5 = this.prefix;
            // The variable label uses labelPrefix and the same one-based number. With labelPrefix
            // "L" and grpIdx 0, the label is "L" followed by the format's literal text and 1.
            clo1 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>("%s 그룹#%d"));
            // The name AddPlcVariable returns, rather than the requested item3, is what the rung
            // writes and what this method returns. Any change AddPlcVariable makes to the
            // requested name therefore carries through consistently. The category text passed is
            // "AGGREGATE_GROUP".
            clo2 = AddPlcVariable(usedNames, vars, item3, item2, item, item4, item5, FSharpFunc<string, int>.InvokeFast<string>(new PrefixFormatSix(clo1), this.labelPrefix, grpIdx + 1), "AGGREGATE_GROUP", null, "");
            global::System.Collections.Generic.List<PlcRungSpec> rungs = this.rungs;
            string stage = this.stage;
            string output = clo2;
            // sOrAll builds the single expression for this chunk, and the rung assigns it to the
            // group variable; any behaviour for an empty chunk is decided inside sOrAll.
            ScalarExpression expression = sOrAll(chunk);
            string item6 = "ASSIGN";
            // The rung label format differs from the variable label format, with a space before
            // '#' and extra trailing text, so the two labels are not identical.
            clo1 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>("%s 그룹 #%d 집계"));
            // The rung is added only after the variable call, so its output is the name that call
            // returned; its operation is "ASSIGN".
            AddPlcRung(rungs, stage, output, expression, null, item6, null, FSharpFunc<string, int>.InvokeFast<string>(new PrefixFormatSeven(clo1), this.labelPrefix, grpIdx + 1));
            // The reference uses the same name, Boolean kind and "BOOL" type as the declared
            // variable, so the group result can be used as an ordinary Boolean operand.
            return ScalarExpression.NewScalarBoundReference(clo2, ScalarKind.BooleanKind, "BOOL");
        }
    }

    /// <summary>
    /// Integer half of PrefixFormatEight, which AndChunkReducer uses to build the group variable
    /// name.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexFormatEight : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> IndexFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexFormatEight(FSharpFunc<int, string> indexFunc)
        {
            this.IndexFunc = indexFunc;
        }

        public override string Invoke(int arg20)
        {
            return this.IndexFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Used by AndChunkReducer to turn prefix and the one-based group number into the variable
    /// name.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PrefixFormatEight : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PrefixFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PrefixFormatEight(FSharpFunc<string, FSharpFunc<int, string>> prefixFunc)
        {
            this.PrefixFunc = prefixFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> indexFunc = this.PrefixFunc.Invoke(arg10);
            return new IndexFormatEight(indexFunc);
        }
    }

    /// <summary>
    /// Integer half of PrefixFormatNine, which builds the AND group variable's label.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexFormatNine : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> IndexFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexFormatNine(FSharpFunc<int, string> indexFunc)
        {
            this.IndexFunc = indexFunc;
        }

        public override string Invoke(int arg20)
        {
            return this.IndexFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Used by AndChunkReducer to turn labelPrefix and the group number into the variable label.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PrefixFormatNine : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PrefixFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PrefixFormatNine(FSharpFunc<string, FSharpFunc<int, string>> prefixFunc)
        {
            this.PrefixFunc = prefixFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> indexFunc = this.PrefixFunc.Invoke(arg10);
            return new IndexFormatNine(indexFunc);
        }
    }

    /// <summary>
    /// Integer half of PrefixFormatTen, which builds the AND group rung's label.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexFormatTen : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> IndexFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexFormatTen(FSharpFunc<int, string> indexFunc)
        {
            this.IndexFunc = indexFunc;
        }

        public override string Invoke(int arg20)
        {
            return this.IndexFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Used by AndChunkReducer to turn labelPrefix and the group number into the rung label.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PrefixFormatTen : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> PrefixFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PrefixFormatTen(FSharpFunc<string, FSharpFunc<int, string>> prefixFunc)
        {
            this.PrefixFunc = prefixFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> indexFunc = this.PrefixFunc.Invoke(arg10);
            return new IndexFormatTen(indexFunc);
        }
    }

    /// <summary>
    /// AND counterpart of OrChunkReducer, with the same fields, naming and order of calls. Only the
    /// initial value, the combining function and the formatter classes differ.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AndChunkReducer : OptimizedClosures.FSharpFunc<int, Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.ScalarExpression>, Melronor.Ir.ScalarExpression>
    {
        /// <summary>
        /// Name set shared with the caller and handed to AddPlcVariable together with vars.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.HashSet<string> usedNames;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.List<PlcVarSpec> vars;

        /// <summary>
        /// Rung list shared with the caller, and it receives this group's rung after the variable
        /// call.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.List<PlcRungSpec> rungs;

        public string stage;

        public string prefix;

        public string labelPrefix;

        /// <summary>
        /// Keeps references only, so OR and AND reducers built over the same collections write into
        /// one program.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal AndChunkReducer(global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<PlcVarSpec> vars, global::System.Collections.Generic.List<PlcRungSpec> rungs, string stage, string prefix, string labelPrefix)
        {
            this.usedNames = usedNames;
            this.vars = vars;
            this.rungs = rungs;
            this.stage = stage;
            this.prefix = prefix;
            this.labelPrefix = labelPrefix;
        }

        /// <summary>
        /// grpIdx is zero-based, and the chunk's expressions are combined with AND into one group
        /// variable.
        /// </summary>
        public override ScalarExpression Invoke(int grpIdx, Microsoft.FSharp.Collections.FSharpList<ScalarExpression> chunk)
        {
            global::System.Collections.Generic.HashSet<string> usedNames = this.usedNames;
            global::System.Collections.Generic.List<PlcVarSpec> vars = this.vars;
            string clo2;
            // Same name format as the OR reducer, so with the same prefix an AND group and an OR
            // group request identical names such as "ALM_GRP_1". Telling them apart is left to
            // AddPlcVariable and usedNames.
            FSharpFunc<string, FSharpFunc<int, string>> clo1 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>("%s_GRP_%d"));
            string item3 = FSharpFunc<string, int>.InvokeFast<string>(new PrefixFormatEight(clo1), this.prefix, grpIdx + 1);
            string item2 = "BOOL";
            // TRUE is the neutral value of AND, so before the rung writes it the group variable
            // reads as if every input in the chunk were true.
            string item = "TRUE";
            string item4 = "local";
            string item5 = this.prefix;
            clo1 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>("%s 그룹#%d"));
            // As in OrChunkReducer, the returned name is what later steps use, not the requested
            // item3.
            clo2 = AddPlcVariable(usedNames, vars, item3, item2, item, item4, item5, FSharpFunc<string, int>.InvokeFast<string>(new PrefixFormatNine(clo1), this.labelPrefix, grpIdx + 1), "AGGREGATE_GROUP", null, "");
            global::System.Collections.Generic.List<PlcRungSpec> rungs = this.rungs;
            string stage = this.stage;
            string output = clo2;
            // sAndAll builds the chunk's single expression; any empty-chunk behaviour lies there.
            ScalarExpression expression = sAndAll(chunk);
            string item6 = "ASSIGN";
            clo1 = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int>>("%s 그룹 #%d 집계"));
            // The rung assigns the AND expression to the returned variable name and carries a
            // label built from labelPrefix and grpIdx + 1.
            AddPlcRung(rungs, stage, output, expression, null, item6, null, FSharpFunc<string, int>.InvokeFast<string>(new PrefixFormatTen(clo1), this.labelPrefix, grpIdx + 1));
            // Returns a Boolean reference to the group variable so the caller can combine group
            // results further.
            return ScalarExpression.NewScalarBoundReference(clo2, ScalarKind.BooleanKind, "BOOL");
        }
    }
}
