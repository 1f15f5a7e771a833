/*
 * Supplies the small function objects used by the Tc6UserFbCore code. PinPlacer takes a pin index
 * and declaration and picks the pin's value from an input lookup, falling back to the declared
 * initial value. It computes the pin's vertical position and hands the rest to WriteInVariable
 * together with a StringBuilder and counter cells it shares with whoever built it. The remaining
 * classes each wrap a curried function: every Invoke applies one argument and wraps the partial
 * result in the next class of the chain, until the last link returns a string.
 * SpecToKeyedTupleMapper pairs a spec with its specName.
 */
using System;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen;

public static partial class Tc6UserFbCore
{
    /// <summary>
    /// Two-argument function over (pin index, pin declaration); deriving from
    /// OptimizedClosures.FSharpFunc lets a caller such as List.mapi pass both arguments in one
    /// Invoke call. All state is captured at construction, and the reference-typed fields are
    /// shared with the creator, so output and counter changes made during one call are seen by the
    /// next call and by the creator.
    /// </summary>
    [Serializable]
    internal sealed class PinPlacer : OptimizedClosures.FSharpFunc<int, VendorPinDecl, Tuple<string, int, int>>
    {
        public string indent;
        public int inOutH;
        public int inOutMidY;
        /// <summary>
        /// Offset from the block's base Y to its first pin; pin idx sits fbPinPitch further down
        /// per step.
        /// </summary>
        public int fbPinStart;
        public int fbPinPitch;
        public StringBuilder sb;
        /// <summary>
        /// Shared mutable cell passed on to WriteInVariable, so ids handed out depend on the order
        /// pins are placed in.
        /// </summary>
        public FSharpRef<int> nextLocalId;
        public FSharpRef<int> nextExecOrder;
        /// <summary>
        /// Read on every call rather than copied at construction, so moving the base between calls
        /// shifts all pins placed afterwards.
        /// </summary>
        public FSharpRef<int> curBaseY;
        /// <summary>
        /// Maps a pin name to the value to use for it; a pin missing from the map keeps its own
        /// initial value.
        /// </summary>
        public FSharpMap<string, string> inLookup;
        /// <summary>
        /// Same X is used for every pin's variable, so all variables placed by one PinPlacer line
        /// up in one column.
        /// </summary>
        public int inVarX;

        internal PinPlacer(string indent, int inOutH, int inOutMidY, int fbPinStart, int fbPinPitch, StringBuilder sb, FSharpRef<int> nextLocalId, FSharpRef<int> nextExecOrder, FSharpRef<int> curBaseY, FSharpMap<string, string> inLookup, int inVarX)
        {
            this.indent = indent;
            this.inOutH = inOutH;
            this.inOutMidY = inOutMidY;
            this.fbPinStart = fbPinStart;
            this.fbPinPitch = fbPinPitch;
            this.sb = sb;
            this.nextLocalId = nextLocalId;
            this.nextExecOrder = nextExecOrder;
            this.curBaseY = curBaseY;
            this.inLookup = inLookup;
            this.inVarX = inVarX;
        }

        /// <summary>
        /// Returns (pin name, Y offset of the pin from the block base, id returned by
        /// WriteInVariable). Example: curBaseY=100, fbPinStart=30, fbPinPitch=20, idx=2 gives
        /// pinY=170 and a returned offset of 70.
        /// </summary>
        public override Tuple<string, int, int> Invoke(int idx, VendorPinDecl p)
        {
            // FSharpOption None is represented as null, which is why a plain null test separates a
            // miss from a hit here.
            FSharpOption<string> mapped = MapModule.TryFind(p.pinName, inLookup);
            string value = mapped is not null ? mapped.Value : p.pinInitValue;
            int pinY = curBaseY.contents + fbPinStart + idx * fbPinPitch;
            // The Y given to WriteInVariable is pinY less inOutMidY; with pinY=170 and
            // inOutMidY=10 that is 160. Output goes to the shared sb, and the shared id and
            // execution-order cells are passed along too.
            int localId = Tc6UserFbCore.WriteInVariable(indent, inOutH, inOutMidY, sb, nextLocalId, nextExecOrder, inVarX, pinY - inOutMidY, value);
            // The offset is pinY re-based on curBaseY, so as long as the base does not move during
            // the call it equals fbPinStart + idx * fbPinPitch, independent of where the block
            // sits.
            return new Tuple<string, int, int>(p.pinName, pinY - curBaseY.contents, localId);
        }
    }

    /// <summary>
    /// Final link of the InstanceBlockFormatter chain: applies the last int and returns the string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringForwarder : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringForwarder(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies an int and wraps the remaining int-to-string function in IntToStringForwarder.
    /// </summary>
    [Serializable]
    internal sealed class IntToCurriedStringForwarder : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal IntToCurriedStringForwarder(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg)
        {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new IntToStringForwarder(next);
        }
    }

    /// <summary>
    /// Applies a string, leaving int, int, then string, wrapped in IntToCurriedStringForwarder.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntToIntToStringForwarder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        internal StringToIntToIntToStringForwarder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<int, string>> next = Inner.Invoke(arg);
            return new IntToCurriedStringForwarder(next);
        }
    }

    /// <summary>
    /// Applies a string, leaving string, int, int, then string.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringToIntToIntToStringForwarder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;

        internal StringToStringToIntToIntToStringForwarder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> next = Inner.Invoke(arg);
            return new StringToIntToIntToStringForwarder(next);
        }
    }

    /// <summary>
    /// Applies an int, leaving string, string, int, int, then string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringToStringToIntToIntToStringForwarder : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> Inner;

        internal IntToStringToStringToIntToIntToStringForwarder(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(int arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>> next = Inner.Invoke(arg);
            return new StringToStringToIntToIntToStringForwarder(next);
        }
    }

    /// <summary>
    /// Head of a chain taking string, int, string, string, int, int and yielding a string. Each
    /// supplied argument is applied to Inner at once, so Inner sees its arguments one at a time in
    /// this order, and the string is built only when the sixth is supplied.
    /// </summary>
    [Serializable]
    internal sealed class InstanceBlockFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>> Inner;

        internal InstanceBlockFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>> next = Inner.Invoke(arg);
            return new IntToStringToStringToIntToIntToStringForwarder(next);
        }
    }

    /// <summary>
    /// Final link of the PinPositionFormatter chain: applies the last int and returns Inner's
    /// string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringClosureForwarder : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IntToStringClosureForwarder(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the first int and wraps the remaining int-to-string function.
    /// </summary>
    [Serializable]
    internal sealed class IntToIntToStringForwarder : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal IntToIntToStringForwarder(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg)
        {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new IntToStringClosureForwarder(next);
        }
    }

    /// <summary>
    /// Head of a chain taking string, int, int and yielding a string; each step applies one
    /// argument to Inner and wraps what is left.
    /// </summary>
    [Serializable]
    internal sealed class PinPositionFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        internal PinPositionFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<int, string>> next = Inner.Invoke(arg);
            return new IntToIntToStringForwarder(next);
        }
    }

    /// <summary>
    /// Final link of the FormalParameterFormatter chain, passing its string straight to Inner.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringToStringForwarder(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Head of a two-string chain: applies the first string to Inner and wraps the resulting
    /// one-string function.
    /// </summary>
    [Serializable]
    internal sealed class FormalParameterFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal FormalParameterFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringToStringForwarder(next);
        }
    }

    /// <summary>
    /// Final link of the ConnectionEnoFormatter chain, returning Inner's string for the last
    /// argument.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncForwarder(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the int argument, leaving the closing string argument.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringToStringForwarder : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal IntToStringToStringForwarder(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringFuncForwarder(next);
        }
    }

    /// <summary>
    /// Applies a string, leaving int, then string.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntToStringToStringForwarder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

        internal StringToIntToStringToStringForwarder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new IntToStringToStringForwarder(next);
        }
    }

    /// <summary>
    /// Head of a chain taking string, string, int, string and yielding a string; every Invoke
    /// applies one argument and wraps the partial result in the next class down.
    /// </summary>
    [Serializable]
    internal sealed class ConnectionEnoFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

        internal ConnectionEnoFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new StringToIntToStringToStringForwarder(next);
        }
    }

    /// <summary>
    /// Final link of the PinVariableFormatter chain.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringClosureForwarder(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the int argument and wraps the last one-string function.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringToStringClosureForwarder : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal IntToStringToStringClosureForwarder(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringClosureForwarder(next);
        }
    }

    /// <summary>
    /// Applies a string, leaving int, then string.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntToStringClosureForwarder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

        internal StringToIntToStringClosureForwarder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new IntToStringToStringClosureForwarder(next);
        }
    }

    /// <summary>
    /// Applies a string, leaving string, int, then string.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringToIntToStringClosureForwarder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

        internal StringToStringToIntToStringClosureForwarder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new StringToIntToStringClosureForwarder(next);
        }
    }

    /// <summary>
    /// Head of a chain taking string, string, string, int, string and yielding a string; the five
    /// arguments reach Inner one at a time in that order.
    /// </summary>
    [Serializable]
    internal sealed class PinVariableFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> Inner;

        internal PinVariableFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> next = Inner.Invoke(arg);
            return new StringToStringToIntToStringClosureForwarder(next);
        }
    }

    /// <summary>
    /// Turns a spec into a (specName, spec) pair, the key/value shape that F# map-building
    /// functions take.
    /// </summary>
    [Serializable]
    internal sealed class SpecToKeyedTupleMapper : FSharpFunc<VendorUserFbSpec, Tuple<string, VendorUserFbSpec>>
    {
        /// <summary>
        /// Has no fields, so one shared Instance is enough and no per-use allocation is needed.
        /// </summary>
        internal static readonly SpecToKeyedTupleMapper Instance = new SpecToKeyedTupleMapper();

        internal SpecToKeyedTupleMapper()
        {
        }

        public override Tuple<string, VendorUserFbSpec> Invoke(VendorUserFbSpec fb)
        {
            return new Tuple<string, VendorUserFbSpec>(fb.specName, fb);
        }
    }

    [Serializable]
    internal sealed class StringFuncWrapper : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncWrapper(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Head of a two-string chain: applies the first string and wraps the rest in
    /// StringFuncWrapper, whose Invoke returns Inner's result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringCurriedFuncWrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal StringCurriedFuncWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringFuncWrapper(next);
        }
    }
}
