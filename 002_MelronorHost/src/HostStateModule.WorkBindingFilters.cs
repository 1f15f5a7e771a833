/*
 * Defines small serializable F# function objects that HostStateModule uses as work filters, id
 * selectors, diagnostic predicates and formatters, a JSON mapper, and curried string functions.
 * The two work filters wrap IsBoundWork with two immutable sets and a shared reference cell, and
 * the cell's current contents are read on every call rather than fixed at construction. Each
 * curried wrapper applies its inner function to one argument and hands the partial result to the
 * next wrapper layer. The last layer forwards the final string unchanged, so a full chain returns
 * exactly what the inner function returns. Stateless objects are shared through a static Instance,
 * and the mapper and work finder return options where null means None.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
  public static partial class HostStateModule
  {
    /// <summary>
    /// Three-argument curried string function; applying it to the first string wraps the inner
    /// function's two-argument remainder in a StringPipeRootHead, which receives the remaining two
    /// strings.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      /// <summary>
      /// Hidden from debugger variable windows; this is the curried function that every Invoke
      /// applies to its first argument.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      /// <summary>
      /// DebuggerNonUserCode makes the debugger step over this constructor, which only stores the
      /// function it is given.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurry3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Each call builds a new wrapper around the partial application, so calls with different
      /// first strings share no state beyond Inner.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        // The inner function's first stage runs here, before the later arguments are known, so any
        // work it does on the first string happens once per call of this method.
        FSharpFunc<string, FSharpFunc<string, string>> func = this.Inner.Invoke(arg10);
        return new StringPipeRootHead(func);
      }
    }
    /// <summary>
    /// Final one-argument layer of the StringCurry2 chain: it returns exactly what Inner returns
    /// for the given string and adds no transformation, null check or caching.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarder7 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarder7(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-argument curried wrapper: Invoke("a") applies Inner to "a" and returns a
    /// StringForwarder7, whose Invoke("b") then yields Inner("a")("b").
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurry2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurry2(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> func = this.Inner.Invoke(arg10);
        return new StringForwarder7(func);
      }
    }
    /// <summary>
    /// Predicate that is true for strings equal to the value captured at construction.
    /// string.Equals is ordinal and case-sensitive, so "Work" does not match "work", and a null
    /// Expected matches only null.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DuplicateValuePredicate : FSharpFunc<string, bool>
    {
      public string Expected;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DuplicateValuePredicate(string expected)
      {
        this.Expected = expected;
      }

      /// <summary>
      /// x is compared with Expected, but the comparison is symmetric, so argument order does not
      /// change the result.
      /// </summary>
      public override bool Invoke(string x)
      {
        return string.Equals(x, this.Expected);
      }
    }
    /// <summary>
    /// Same equality test as DuplicateValuePredicate with its own captured Target, so each distinct
    /// id being searched for needs its own instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EqualsIdTest : FSharpFunc<string, bool>
    {
      public string Target;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EqualsIdTest(string target)
      {
        this.Target = target;
      }

      public override bool Invoke(string x)
      {
        return string.Equals(x, this.Target);
      }
    }
    /// <summary>
    /// Keeps only the works for which IsBoundWork returns true, given the three collections
    /// captured at construction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoundWorkFilter : FSharpFunc<IrWork, bool>
    {
      /// <summary>
      /// F# sets are immutable, so the contents passed to IsBoundWork stay the same for every call
      /// of this filter.
      /// </summary>
      public FSharpSet<string> explicitBoundWorkIds;

      public FSharpSet<string> boundSystems;

      /// <summary>
      /// A mutable reference cell rather than a set. IsBoundWork receives the cell itself, so if
      /// its contents are replaced after this filter is built, later calls use the new set.
      /// </summary>
      public FSharpRef<FSharpSet<string>> twinBoundWorkIds;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal BoundWorkFilter(FSharpSet<string> explicitBoundWorkIds, FSharpSet<string> boundSystems, FSharpRef<FSharpSet<string>> twinBoundWorkIds)
      {
        this.explicitBoundWorkIds = explicitBoundWorkIds;
        this.boundSystems = boundSystems;
        this.twinBoundWorkIds = twinBoundWorkIds;
      }

      /// <summary>
      /// Passes the fields to IsBoundWork in the same order that UnboundWorkFilter uses, so the two
      /// filters differ only by the negation.
      /// </summary>
      public override bool Invoke(IrWork w)
      {
        return HostStateModule.IsBoundWork(this.explicitBoundWorkIds, this.boundSystems, this.twinBoundWorkIds, w);
      }
    }
    /// <summary>
    /// Negated twin of BoundWorkFilter: built from the same three values, it returns true exactly
    /// when IsBoundWork returns false for the same arguments.
    /// </summary>
    [global::System.Serializable]
    internal sealed class UnboundWorkFilter : FSharpFunc<IrWork, bool>
    {
      public FSharpSet<string> explicitBoundWorkIds;

      public FSharpSet<string> boundSystems;

      /// <summary>
      /// Holds the same cell object the caller passed in. The set inside it is read inside
      /// IsBoundWork at call time, not when the filter is constructed.
      /// </summary>
      public FSharpRef<FSharpSet<string>> twinBoundWorkIds;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal UnboundWorkFilter(FSharpSet<string> explicitBoundWorkIds, FSharpSet<string> boundSystems, FSharpRef<FSharpSet<string>> twinBoundWorkIds)
      {
        this.explicitBoundWorkIds = explicitBoundWorkIds;
        this.boundSystems = boundSystems;
        this.twinBoundWorkIds = twinBoundWorkIds;
      }

      public override bool Invoke(IrWork x)
      {
        return !HostStateModule.IsBoundWork(this.explicitBoundWorkIds, this.boundSystems, this.twinBoundWorkIds, x);
      }
    }
    /// <summary>
    /// Projects a work to its Id, returning the value as stored, with no trimming or null handling.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkIdSelectorOne : FSharpFunc<IrWork, string>
    {
      /// <summary>
      /// The selector holds no state, so this single shared object is reused instead of allocating
      /// a new one for each use.
      /// </summary>
      internal static readonly HostStateModule.WorkIdSelectorOne Instance = new WorkIdSelectorOne();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WorkIdSelectorOne()
      {
      }

      public override string Invoke(IrWork w)
      {
        return w.Id;
      }
    }
    /// <summary>
    /// Same Id projection as WorkIdSelectorOne, kept as a separate type with its own shared
    /// Instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkIdSelectorTwo : FSharpFunc<IrWork, string>
    {
      internal static readonly HostStateModule.WorkIdSelectorTwo Instance = new WorkIdSelectorTwo();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WorkIdSelectorTwo()
      {
      }

      public override string Invoke(IrWork w)
      {
        return w.Id;
      }
    }
    /// <summary>
    /// Another identical Id projection; it returns w.Id unchanged, whether it is empty, null or
    /// repeated.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkIdSelectorThree : FSharpFunc<IrWork, string>
    {
      internal static readonly HostStateModule.WorkIdSelectorThree Instance = new WorkIdSelectorThree();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WorkIdSelectorThree()
      {
      }

      public override string Invoke(IrWork w)
      {
        return w.Id;
      }
    }
    /// <summary>
    /// Fourth identical Id projection, also exposed only through its static Instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkIdSelectorFour : FSharpFunc<IrWork, string>
    {
      internal static readonly HostStateModule.WorkIdSelectorFour Instance = new WorkIdSelectorFour();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WorkIdSelectorFour()
      {
      }

      public override string Invoke(IrWork w)
      {
        return w.Id;
      }
    }
    /// <summary>
    /// Innermost layer of the IntCurry chain; it returns the wrapped function's string for the
    /// given string without change.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarder22 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarder22(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// Curried wrapper whose first argument is an int: Invoke(3) applies Inner to 3 and returns a
    /// StringForwarder22, so a later call with s yields Inner(3)(s).
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntCurry : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntCurry(FSharpFunc<int, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(int arg10)
      {
        FSharpFunc<string, string> func = this.Inner.Invoke(arg10);
        return new StringForwarder22(func);
      }
    }
    /// <summary>
    /// Final layer for RestoreMessageFormatter; it forwards the second string to the partially
    /// applied function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarder32 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarder32(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-string curried wrapper: with "x" and then "y" the result is Inner("x")("y"), passed
    /// through StringForwarder32 unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RestoreMessageFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RestoreMessageFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> func = this.Inner.Invoke(arg10);
        return new StringForwarder32(func);
      }
    }
    /// <summary>
    /// Counts a diagnostic as an error only when Severity equals "error" exactly. The ordinal
    /// comparison means "Error" or "ERROR" do not count, and a null Severity gives false.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IsErrorDiagnostic : FSharpFunc<Diagnostic, bool>
    {
      /// <summary>
      /// Stateless predicate, shared through this single instance.
      /// </summary>
      internal static readonly HostStateModule.IsErrorDiagnostic Instance = new IsErrorDiagnostic();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IsErrorDiagnostic()
      {
      }

      public override bool Invoke(Diagnostic diagnostic)
      {
        return string.Equals(diagnostic.Severity, "error");
      }
    }
    /// <summary>
    /// Formats a diagnostic as code, colon, space and message; for Code "E12" and Message "bad
    /// input" it returns "E12: bad input".
    /// </summary>
    [global::System.Serializable]
    internal sealed class DiagnosticCodeMessage : FSharpFunc<Diagnostic, string>
    {
      internal static readonly HostStateModule.DiagnosticCodeMessage Instance = new DiagnosticCodeMessage();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DiagnosticCodeMessage()
      {
      }

      public override string Invoke(Diagnostic diagnostic)
      {
        // string.Concat treats a null part as empty, so a null Code yields ": bad input" instead
        // of throwing.
        return string.Concat(diagnostic.Code, ": ", diagnostic.Message);
      }
    }
    /// <summary>
    /// Innermost layer of the IntCurry4 chain; it returns the string produced after the fourth
    /// string argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarder42 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarder42(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg50)
      {
        return this.Inner.Invoke(arg50);
      }
    }
    /// <summary>
    /// Third stage of the IntCurry4 chain: it applies Inner to the third string and wraps the
    /// result in StringForwarder42.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurry2C : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurry2C(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg40)
      {
        FSharpFunc<string, string> func = this.Inner.Invoke(arg40);
        return new StringForwarder42(func);
      }
    }
    /// <summary>
    /// Second stage of the IntCurry4 chain: it applies Inner to the second string and hands the
    /// remainder to StringCurry2C.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurry3B : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurry3B(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg30)
      {
        FSharpFunc<string, FSharpFunc<string, string>> func = this.Inner.Invoke(arg30);
        return new StringCurry2C(func);
      }
    }
    /// <summary>
    /// First string stage of the IntCurry4 chain: it applies Inner to the first string and hands
    /// the remainder to StringCurry3B.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurry4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurry4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> func = this.Inner.Invoke(arg20);
        return new StringCurry3B(func);
      }
    }
    /// <summary>
    /// Entry point of a five-argument chain. IntCurry4.Invoke(2) gives a StringCurry4, then "a"
    /// gives a StringCurry3B, "b" gives a StringCurry2C, "c" gives a StringForwarder42, and "d"
    /// finally returns Inner(2)("a")("b")("c")("d").
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntCurry4 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntCurry4(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(int arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> func = this.Inner.Invoke(arg10);
        return new StringCurry4(func);
      }
    }
    /// <summary>
    /// Final layer for StringCurry2D; it returns Inner's string for the second argument unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarder52 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarder52(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }
    /// <summary>
    /// Two-string curried wrapper: Invoke("a") returns a StringForwarder52 holding Inner("a").
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurry2D : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurry2D(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> func = this.Inner.Invoke(arg10);
        return new StringForwarder52(func);
      }
    }
    /// <summary>
    /// Innermost layer of the StringCurry3C chain; it forwards the third string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringForwarder62 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarder62(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }
    /// <summary>
    /// Middle stage of the StringCurry3C chain: it applies the second string and wraps the rest in
    /// StringForwarder62.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurry2E : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurry2E(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> func = this.Inner.Invoke(arg20);
        return new StringForwarder62(func);
      }
    }
    /// <summary>
    /// Three-string curried wrapper: "a", then "b", then "c" go through StringCurry2E and
    /// StringForwarder62 and return Inner("a")("b")("c").
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurry3C : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurry3C(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> func = this.Inner.Invoke(arg10);
        return new StringCurry2E(func);
      }
    }
    /// <summary>
    /// Maps a JSON object property to Some(name, integer value), or None when the property's value
    /// is JSON null.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonIntValueMapper : FSharpFunc<KeyValuePair<string, System.Text.Json.Nodes.JsonNode>, FSharpOption<Tuple<string, int>>>
    {
      /// <summary>
      /// Stateless mapper, shared through this single instance.
      /// </summary>
      internal static readonly HostStateModule.JsonIntValueMapper Instance = new JsonIntValueMapper();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal JsonIntValueMapper()
      {
      }

      public override FSharpOption<Tuple<string, int>> Invoke(KeyValuePair<string, System.Text.Json.Nodes.JsonNode> kv)
      {
        System.Text.Json.Nodes.JsonNode value = kv.Value;
        // In System.Text.Json.Nodes a property whose JSON value is null is stored as a null
        // JsonNode, so {"a": null} yields None for "a" rather than an exception.
        if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<System.Text.Json.Nodes.JsonNode>(value, (System.Text.Json.Nodes.JsonNode)null))
        {
          // GetValue<int> needs a node that System.Text.Json can read as an int; a string, a
          // fraction or an object makes it throw instead of returning None, so only null values
          // are skipped.
          return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(kv.Key, kv.Value.GetValue<int>()));
        }
        // F# represents None as null at runtime, so callers see an ordinary None here.
        return null;
      }
    }
    [global::System.Serializable]
    internal sealed class StringForwarder72 : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringForwarder72(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }
    [global::System.Serializable]
    internal sealed class StringCurry2F : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurry2F(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> func = this.Inner.Invoke(arg20);
        return new StringForwarder72(func);
      }
    }
    [global::System.Serializable]
    internal sealed class StringCurry3D : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurry3D(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> func = this.Inner.Invoke(arg10);
        return new StringCurry2F(func);
      }
    }
    [global::System.Serializable]
    internal sealed partial class SingleWorkFinder : FSharpFunc<IrWork, FSharpOption<Tuple<IrWork, FSharpList<AstInputSpec>>>>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SingleWorkFinder()
      {
      }

      /// <summary>
      /// Parses the work's IoSpecs with StructuredIoSpec.parseSpecs and pairs the work with its
      /// parsed input list when that list is not empty.
      /// </summary>
      public override FSharpOption<Tuple<IrWork, FSharpList<AstInputSpec>>> Invoke(IrWork w)
      {
        ParsedIoSummary parsedIoSummary = StructuredIoSpec.parseSpecs(w.IoSpecs);
        // An F# list's TailOrNull is null only for the empty list, so this is the emptiness test:
        // zero parsed inputs give None, and one or more give Some.
        if (parsedIoSummary.Inputs.TailOrNull == null)
        {
          return null;
        }
        // Returns the same IrWork instance together with its inputs, so callers get the work and
        // its parsed inputs from a single call.
        return FSharpOption<Tuple<IrWork, FSharpList<AstInputSpec>>>.Some(new Tuple<IrWork, FSharpList<AstInputSpec>>(w, parsedIoSummary.Inputs));
      }
    }
  }
}
