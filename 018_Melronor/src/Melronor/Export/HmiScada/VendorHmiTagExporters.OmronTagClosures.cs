/*
 * Defines F# function objects for the vendor HMI tag export. One maps a global symbol to a tag row
 * whose address carries an NJ501_PLC prefix, and one maps a symbol to its bare name. The rest are
 * adapters over curried string and int functions. Each adapter holds a curried function in Inner,
 * and its Invoke applies one argument to it, then wraps the partial result in the adapter for the
 * next shorter arity, so arguments arrive one at a time until a plain string comes back. Two
 * string chains exist: one starts at eight arguments and steps down through StringChainLevel2–7 to
 * StringResultWrapper, and the other starts at seven arguments in StringChainLevel13 and steps
 * down through StringChainLevel12–8 to StringFunctionWrapper.
 */
using System;
using System.Diagnostics;
using Melronor.Codegen;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada;

public static partial class VendorHmiTagExporters
{
    internal sealed partial class OmronTagCsvRowFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        /// <summary>
        /// Takes the first of six string arguments. It applies the string to Inner and wraps the
        /// remaining five-argument function in StringToFiveStringWrapper, so the caller keeps
        /// supplying strings one at a time.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string value)
        {
            var rest = Inner.Invoke(value);
            return new StringToFiveStringWrapper(rest);
        }
    }
    /// <summary>
    /// Maps one global symbol to one HMI tag row, as an F# function object from VendorGlobalSym to
    /// HmiTagRow.
    /// </summary>
    [Serializable]
    internal sealed class OmronHmiTagRowMapper : FSharpFunc<VendorGlobalSym, HmiTagRow>
    {
        /// <summary>
        /// Shared singleton; the mapper has no fields, so one instance can serve every call.
        /// </summary>
        internal static readonly OmronHmiTagRowMapper Instance = new OmronHmiTagRowMapper();
        [DebuggerNonUserCode]
        internal OmronHmiTagRowMapper() { }
        public override HmiTagRow Invoke(VendorGlobalSym g)
        {
            // The address is the symbol name behind a fixed NJ501_PLC: prefix; for example, a
            // symbol named Conveyor_Run gives NJ501_PLC:Conveyor_Run. The two string literals go
            // to row unchanged for every symbol, so all rows from this mapper share them.
            var tagRow = VendorHmiTagExporters.row("omron-na", "omron_na_hmi_tags.csv", g, $"NJ501_PLC:{g.Name}");
            return tagRow;
        }
    }
    /// <summary>
    /// Maps a global symbol to a string, using the symbol's name alone.
    /// </summary>
    [Serializable]
    internal sealed class OmronAlarmSourceResolver : FSharpFunc<VendorGlobalSym, string>
    {
        /// <summary>
        /// Shared singleton; the resolver has no fields, so one instance serves every call.
        /// </summary>
        internal static readonly OmronAlarmSourceResolver Instance = new OmronAlarmSourceResolver();
        [DebuggerNonUserCode]
        internal OmronAlarmSourceResolver() { }
        public override string Invoke(VendorGlobalSym g)
        {
            // Returns the name as is, without the NJ501_PLC: prefix that OmronHmiTagRowMapper adds
            // to addresses; a null Name comes back as null.
            var name = g.Name;
            return name;
        }
    }
    /// <summary>
    /// Last step of the eight-string chain: it takes the final string and returns whatever Inner
    /// produces for it.
    /// </summary>
    [Serializable]
    internal sealed class StringResultWrapper : FSharpFunc<string, string>
    {
        /// <summary>
        /// The function this adapter delegates to, stored by the constructor without a null check;
        /// it must be non-null before Invoke runs.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal StringResultWrapper(FSharpFunc<string, string> inner) { this.Inner = inner; }
        public override string Invoke(string value)
        {
            var result = Inner.Invoke(value);
            return result;
        }
    }
    /// <summary>
    /// Two strings remain at this level: applying one leaves a one-argument function, which is
    /// wrapped in StringResultWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel7 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal StringChainLevel7(FSharpFunc<string, FSharpFunc<string, string>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, string> Invoke(string value)
        {
            var rest = Inner.Invoke(value);
            return new StringResultWrapper(rest);
        }
    }
    /// <summary>
    /// Three strings remain: applying one hands the two-argument rest to StringChainLevel7.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel6 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
        [DebuggerNonUserCode]
        internal StringChainLevel6(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            var rest = Inner.Invoke(value);
            return new StringChainLevel7(rest);
        }
    }
    /// <summary>
    /// Four strings remain: applying one hands the three-argument rest to StringChainLevel6.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;
        [DebuggerNonUserCode]
        internal StringChainLevel5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            var rest = Inner.Invoke(value);
            return new StringChainLevel6(rest);
        }
    }
    /// <summary>
    /// Five strings remain: applying one hands the four-argument rest to StringChainLevel5.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;
        [DebuggerNonUserCode]
        internal StringChainLevel4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
        {
            var rest = Inner.Invoke(value);
            return new StringChainLevel5(rest);
        }
    }
    /// <summary>
    /// Six strings remain: applying one hands the five-argument rest to StringChainLevel4.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;
        [DebuggerNonUserCode]
        internal StringChainLevel3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string value)
        {
            var rest = Inner.Invoke(value);
            return new StringChainLevel4(rest);
        }
    }
    /// <summary>
    /// Seven strings remain: applying one hands the six-argument rest to StringChainLevel3.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Inner;
        [DebuggerNonUserCode]
        internal StringChainLevel2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string value)
        {
            var rest = Inner.Invoke(value);
            return new StringChainLevel3(rest);
        }
    }
    /// <summary>
    /// Entry point of the eight-string chain. Traced with arguments a to h: Invoke(a) gives
    /// StringChainLevel2 over Inner(a), Invoke(b) on that gives StringChainLevel3 over Inner(a)(b),
    /// and so on, until StringResultWrapper.Invoke(h) returns Inner(a)(b)(c)(d)(e)(f)(g)(h).
    /// </summary>
    [Serializable]
    internal sealed class AlarmCsvRowFormatter2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> Inner;
        [DebuggerNonUserCode]
        internal AlarmCsvRowFormatter2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Invoke(string value)
        {
            // Inner is applied at once, not after all eight arguments arrive, so any work Inner
            // does on its first argument runs at this step, and each call builds a fresh wrapper.
            var rest = Inner.Invoke(value);
            return new StringChainLevel2(rest);
        }
    }
    /// <summary>
    /// Last step of the two-int chain: it passes the second int to Inner and returns the resulting
    /// string.
    /// </summary>
    [Serializable]
    internal sealed class IntIndexedStringWrapper : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;
        [DebuggerNonUserCode]
        internal IntIndexedStringWrapper(FSharpFunc<int, string> inner) { this.Inner = inner; }
        public override string Invoke(int value)
        {
            var result = Inner.Invoke(value);
            return result;
        }
    }
    /// <summary>
    /// Two-int curried adapter. Invoke(x) returns an IntIndexedStringWrapper over Inner(x), and
    /// calling that with y yields Inner(x)(y); for example, 3 then 7 gives Inner(3)(7).
    /// </summary>
    [Serializable]
    internal sealed class MailboxAddressFormatter : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;
        [DebuggerNonUserCode]
        internal MailboxAddressFormatter(FSharpFunc<int, FSharpFunc<int, string>> inner) { this.Inner = inner; }
        public override FSharpFunc<int, string> Invoke(int value)
        {
            var rest = Inner.Invoke(value);
            return new IntIndexedStringWrapper(rest);
        }
    }
    /// <summary>
    /// Last step of the seven-string chain. It behaves like StringResultWrapper but is a separate
    /// type, so the two chains end in distinct classes.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionWrapper : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;
        [DebuggerNonUserCode]
        internal StringFunctionWrapper(FSharpFunc<string, string> inner) { this.Inner = inner; }
        public override string Invoke(string value)
        {
            var result = Inner.Invoke(value);
            return result;
        }
    }
    /// <summary>
    /// Two strings remain: applying one leaves a one-argument function, which is wrapped in
    /// StringFunctionWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel8 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        [DebuggerNonUserCode]
        internal StringChainLevel8(FSharpFunc<string, FSharpFunc<string, string>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, string> Invoke(string value)
        {
            var rest = Inner.Invoke(value);
            return new StringFunctionWrapper(rest);
        }
    }
    /// <summary>
    /// Three strings remain: applying one hands the two-argument rest to StringChainLevel8.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel9 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
        [DebuggerNonUserCode]
        internal StringChainLevel9(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            var rest = Inner.Invoke(value);
            return new StringChainLevel8(rest);
        }
    }
    /// <summary>
    /// Four strings remain: applying one hands the three-argument rest to StringChainLevel9.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel10 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;
        [DebuggerNonUserCode]
        internal StringChainLevel10(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            var rest = Inner.Invoke(value);
            return new StringChainLevel9(rest);
        }
    }
    /// <summary>
    /// Five strings remain: applying one hands the four-argument rest to StringChainLevel10.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel11 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;
        [DebuggerNonUserCode]
        internal StringChainLevel11(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
        {
            var rest = Inner.Invoke(value);
            return new StringChainLevel10(rest);
        }
    }
    /// <summary>
    /// Six strings remain: applying one hands the five-argument rest to StringChainLevel11.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel12 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;
        [DebuggerNonUserCode]
        internal StringChainLevel12(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string value)
        {
            var rest = Inner.Invoke(value);
            return new StringChainLevel11(rest);
        }
    }
    /// <summary>
    /// Entry point of the seven-string chain. Traced with arguments a to g: Invoke(a) gives
    /// StringChainLevel12 over Inner(a), and each later level applies one more string, until
    /// StringFunctionWrapper.Invoke(g) returns Inner(a)(b)(c)(d)(e)(f)(g).
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel13 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Inner;
        [DebuggerNonUserCode]
        internal StringChainLevel13(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> inner) { this.Inner = inner; }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string value)
        {
            // Every level calls Inner eagerly and allocates a new wrapper, so a full
            // seven-argument application creates six adapter objects: StringChainLevel12 down to
            // StringChainLevel8, then StringFunctionWrapper.
            var rest = Inner.Invoke(value);
            return new StringChainLevel12(rest);
        }
    }
}
