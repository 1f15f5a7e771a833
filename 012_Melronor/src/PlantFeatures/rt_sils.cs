/*
 * Supplies fixed defaults and small function objects for the SILS runtime: an all-empty scenario
 * injection, a lookup that resolves a plant port to its channel and current value, a chain of
 * curried string/int function adapters, and a selector for a program's IR hash. The adapters take
 * one argument at a time. Each Invoke applies its wrapped function to a single argument and wraps
 * the partial result in the adapter for the remaining arguments, until a string comes out. The
 * port lookup reads the shared committedOutputs cell on each call, so it sees whatever outputs
 * were committed last.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace PlantFeatures
{
    internal static class ScenarioDefaults
    {
        /// <summary>
        /// Built once by the static constructor and shared by every reader, so it works as a
        /// baseline injection that contributes no scenario data.
        /// </summary>
        internal static readonly Melronor.Runtime.DsRtSilsRuntime.SilsScenarioInjection DefaultInjection;

        static ScenarioDefaults()
        {
            // Every set and map is empty and both reference slots are null. The maps are keyed by
            // long and hold, per key, lists of named int, float and bool values plus a map of
            // named PlantValues.
            DefaultInjection = new Melronor.Runtime.DsRtSilsRuntime.SilsScenarioInjection(SetModule.Empty<long>(), SetModule.Empty<long>(), null, SetModule.Empty<long>(), MapModule.Empty<long, FSharpList<Tuple<string, int>>>(), MapModule.Empty<long, FSharpList<Tuple<string, float>>>(), MapModule.Empty<long, FSharpList<Tuple<string, bool>>>(), MapModule.Empty<long, FSharpMap<string, PlantValue>>(), null);
        }
    }
}

namespace Melronor.Runtime
{
    public static partial class DsRtSilsRuntime
    {
        internal sealed partial class CommittedOutputLookup2 : FSharpFunc<PlantPort, Tuple<string, PlantValue>>
        {
            /// <summary>
            /// Resolves a port in priority order: a committed output for its channel, then the
            /// port's own SafeValue, then PlantBool false. For example, channel "A" with a
            /// committed value 5 gives ("A", 5). With no committed entry and SafeValue None it
            /// gives ("A", PlantBool false).
            /// </summary>
            public override Tuple<string, PlantValue> Invoke(PlantPort pt)
            {
                PlantValue plantValue;
                FSharpOption<PlantValue> safeValue = pt.SafeValue;
                // The fallback is built even when a committed value later wins, so both sources
                // are evaluated on every call.
                PlantValue e = PlantValue.NewPlantBool(false);
                plantValue = ((safeValue != null) ? safeValue.Value : e);
                // Reuses the option variable for the committed lookup. The cell's contents are
                // read at call time rather than captured, so updates between calls are visible.
                safeValue = MapModule.TryFind(pt.Channel, committedOutputs.contents);
                if (safeValue != null)
                {
                    FSharpOption<PlantValue> fSharpOption = safeValue;
                    return new Tuple<string, PlantValue>(pt.Channel, fSharpOption.Value);
                }
                return new Tuple<string, PlantValue>(pt.Channel, plantValue);
            }
        }

        [Serializable]
        internal sealed class IntToStringWrapper : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunction;

            [DebuggerNonUserCode]
            internal IntToStringWrapper(FSharpFunc<int, string> InnerFunction)
            {
                this.InnerFunction = InnerFunction;
            }

            public override string Invoke(int arg20)
            {
                return InnerFunction.Invoke(arg20);
            }
        }

        [Serializable]
        internal sealed class StringToIntStringWrapper : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerFunction;

            [DebuggerNonUserCode]
            internal StringToIntStringWrapper(FSharpFunc<string, FSharpFunc<int, string>> InnerFunction)
            {
                this.InnerFunction = InnerFunction;
            }

            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                // For example, Invoke("x") followed by Invoke(3) yields the inner function's
                // result for ("x", 3), via two separate calls.
                FSharpFunc<int, string> fSharpFunc = InnerFunction.Invoke(arg10);
                return new IntToStringWrapper(fSharpFunc);
            }
        }

        [Serializable]
        internal sealed class StringToStringWrapper : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunction;

            [DebuggerNonUserCode]
            internal StringToStringWrapper(FSharpFunc<string, string> InnerFunction)
            {
                this.InnerFunction = InnerFunction;
            }

            public override string Invoke(string arg60)
            {
                return InnerFunction.Invoke(arg60);
            }
        }

        [Serializable]
        internal sealed class IntToStringFuncWrapper : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> InnerFunction;

            [DebuggerNonUserCode]
            internal IntToStringFuncWrapper(FSharpFunc<int, FSharpFunc<string, string>> InnerFunction)
            {
                this.InnerFunction = InnerFunction;
            }

            public override FSharpFunc<string, string> Invoke(int arg50)
            {
                FSharpFunc<string, string> fSharpFunc = InnerFunction.Invoke(arg50);
                return new StringToStringWrapper(fSharpFunc);
            }
        }

        [Serializable]
        internal sealed class IntIntToStringFuncWrapper : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> InnerFunction;

            [DebuggerNonUserCode]
            internal IntIntToStringFuncWrapper(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> InnerFunction)
            {
                this.InnerFunction = InnerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int arg40)
            {
                FSharpFunc<int, FSharpFunc<string, string>> fSharpFunc = InnerFunction.Invoke(arg40);
                return new IntToStringFuncWrapper(fSharpFunc);
            }
        }

        [Serializable]
        internal sealed class StringIntIntToStringFuncWrapper : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> InnerFunction;

            [DebuggerNonUserCode]
            internal StringIntIntToStringFuncWrapper(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> InnerFunction)
            {
                this.InnerFunction = InnerFunction;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg30)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> fSharpFunc = InnerFunction.Invoke(arg30);
                return new IntIntToStringFuncWrapper(fSharpFunc);
            }
        }

        [Serializable]
        internal sealed class StringStringIntIntToStringFuncWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> InnerFunction;

            [DebuggerNonUserCode]
            internal StringStringIntIntToStringFuncWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> InnerFunction)
            {
                this.InnerFunction = InnerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(string arg20)
            {
                FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> fSharpFunc = InnerFunction.Invoke(arg20);
                return new StringIntIntToStringFuncWrapper(fSharpFunc);
            }
        }

        [Serializable]
        internal sealed class StringStringStringIntIntToStringFuncWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> InnerFunction;

            [DebuggerNonUserCode]
            internal StringStringStringIntIntToStringFuncWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> InnerFunction)
            {
                this.InnerFunction = InnerFunction;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> fSharpFunc = InnerFunction.Invoke(arg10);
                return new StringStringIntIntToStringFuncWrapper(fSharpFunc);
            }
        }

        [Serializable]
        internal sealed class IrHashSelector : FSharpFunc<PlantProgram, string>
        {
            /// <summary>
            /// Single shared instance, created by the static constructor. Since the class has no
            /// fields, one object is enough for all callers.
            /// </summary>
            internal static readonly IrHashSelector Instance;

            [DebuggerNonUserCode]
            internal IrHashSelector()
            {
            }

            public override string Invoke(PlantProgram p)
            {
                // Reads the property directly, so a null program raises NullReferenceException
                // rather than yielding a default.
                return p.IrSha256;
            }

            static IrHashSelector()
            {
                Instance = new IrHashSelector();
            }
        }
    }
}
