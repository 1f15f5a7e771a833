/*
 * Checks intake sheet rows and records problems into a shared findings list through AddFinding,
 * using code S103 for bad identifiers and S104 for unknown keys or attributes. Messages are built
 * with F# printf formatting, and user-facing values go through the caller-supplied function e
 * first. ValidateEntityProperty splits a row's "of" value into an entity key and an attribute. It
 * sends unknown entities to a caller-supplied dangling callback, whose path, kind, value and
 * candidates arguments have the same shape as ReportUnknownKey's. GetSystemWorkNames and
 * GetSystemDoerNames collect the names of rows for one system, and the Contains helpers test
 * whether a name is in such a list.
 */
namespace Melronor.Host;

public static partial class HostIntake
{
    /// <summary>
    /// Adds one S103 finding when a non-empty name fails isIdentifier, and adds nothing otherwise.
    /// </summary>
    internal static void ReportInvalidIdentifier(
        HostIntake.IntakeRules r,
        global::System.Collections.Generic.List<HostIntake.Finding> @out,
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> e,
        string path,
        string name)
    {
        // An empty name is accepted here without a finding, so missing names must be reported
        // elsewhere if they matter.
        if (string.Equals(name, "") || HostIntake.isIdentifier(name))
        {
        }
        else
        {
            // The message shows the name after passing it through e, while the hint is built from
            // suggestIdentifier applied to the raw, untransformed name.
            HostIntake.AddFinding(r, @out, "S103", path, Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(
                new Microsoft.FSharp.Core.PrintfFormat<
                    Microsoft.FSharp.Core.FSharpFunc<string, string>,
                    Microsoft.FSharp.Core.Unit,
                    string,
                    string,
                    string>("'%s' 는 ds2 식별자가 아니다")).Invoke(
                    e.Invoke(name)),
                Microsoft.FSharp.Core.FSharpOption<string>.Some(Microsoft.FSharp.Core.PrintfModule
                    .PrintFormatToStringThen(
                        new Microsoft.FSharp.Core.PrintfFormat<
                            Microsoft.FSharp.Core.FSharpFunc<string,string>,
                            Microsoft.FSharp.Core.Unit,
                            string,
                            string,
                            string>("name 은 '%s' 로, 원래 글자는 tag 에(원문 선언 줄 // 태그:)"))
                        .Invoke(HostIntake.suggestIdentifier(name))));
        }
    }

    /// <summary>
    /// Adds one S104 finding for a value that matches no key, with a hint that is either a nearest
    /// candidate or a generic prompt naming what.
    /// </summary>
    internal static void ReportUnknownKey(
        HostIntake.IntakeRules r,
        global::System.Collections.Generic.List<HostIntake.Finding> @out,
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> e,
        global::Microsoft.FSharp.Core.FSharpRef<int> suggestions,
        string path,
        string what,
        string value,
        global::System.Collections.Generic.IEnumerable<string> candidates)
    {
        // suggestions is a counter shared across calls and is bumped before the test below. Calls
        // that bring it to 1 through 32 run closest. From the 33rd call on, the lookup is skipped
        // and the generic hint is used, so closest runs at most 32 times per counter.
        suggestions.contents = suggestions.contents + 1;

        global::Microsoft.FSharp.Core.FSharpOption<string> nearest = suggestions.contents
                                                                <= 0x20
            ? HostIntake.closest(candidates, value)
            : null;
        string hint;
        // F# None is represented as null, so both "no close candidate" and "lookup skipped" land
        // in this branch.
        if (nearest is null)
        {
            hint = global::Microsoft.FSharp.Core.PrintfModule
                .PrintFormatToStringThen(
                    new Microsoft.FSharp.Core.PrintfFormat<
                        Microsoft.FSharp.Core.FSharpFunc<string, string>,
                        Microsoft.FSharp.Core.Unit,
                        string,
                        string,
                        string>("%s 를 먼저 적는다")).Invoke(
                        what);
        }
        else
        {
            string best = nearest.Value;
            // The chosen candidate is shown after passing through e, like the value in the main
            // message.
            hint = global::Microsoft.FSharp.Core.PrintfModule
                .PrintFormatToStringThen(
                    new Microsoft.FSharp.Core.PrintfFormat<
                        Microsoft.FSharp.Core.FSharpFunc<string, string>,
                        Microsoft.FSharp.Core.Unit,
                        string,
                        string,
                        string>("가장 가까운 키: %s")).Invoke(
                        e.Invoke(best));
        }

        // The message's two placeholders take what as given and the value after e. The hint is
        // always present as Some.
        HostIntake.AddFinding(r, @out, "S104", path, global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast(
            new HostIntake.CurriedForwardStringFuncSix(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen(
                new Microsoft.FSharp.Core.PrintfFormat<
                    Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>,
                    Microsoft.FSharp.Core.Unit,
                    string,
                    string,
                    global::System.Tuple<string, string>>("%s '%s' 가 없다"))), what,
            e.Invoke(value)), global::Microsoft.FSharp.Core.FSharpOption<string>.Some(hint));
    }

    /// <summary>
    /// Keeps the "works" rows from facts that the system filter accepts and reads each one's name
    /// field. ListModule keeps the rows in their original order.
    /// </summary>
    internal static global::Microsoft.FSharp.Collections.
        FSharpList<string> GetSystemWorkNames(HostIntake.Sheet sheet, string system) =>
        global::Microsoft.FSharp.Collections.ListModule.Map(
            HostIntake.NameFieldReader.Instance,
            global::Microsoft.FSharp.Collections.ListModule.Filter(
                (global::Microsoft.FSharp.Core.FSharpFunc<
                    HostIntake.Row,
                    bool>) new HostIntake.ControllerSysFilter(system),
                HostIntake.facts(sheet, "works")));

    /// <summary>
    /// Does the same selection as GetSystemWorkNames, but over a doers list supplied by the caller
    /// instead of reading it from a sheet.
    /// </summary>
    internal static global::Microsoft.FSharp.Collections.
        FSharpList<string>
        GetSystemDoerNames(global::Microsoft.FSharp.Collections.FSharpList<HostIntake.Row>
                doers, string system) =>
        global::Microsoft.FSharp.Collections.ListModule.Map(
            HostIntake.NameFieldReader.Instance,
            global::Microsoft.FSharp.Collections.ListModule.Filter(
                (global::Microsoft.FSharp.Core.FSharpFunc<
                    HostIntake.Row,
                    bool>) new HostIntake.ControllerSysFilter(system),
                doers));

    /// <summary>
    /// Scans linearly. An F# list cell whose TailOrNull is null is the empty list, which ends the
    /// loop with false. Matching is ordinal and case-sensitive. For example, name "b" in ["a"; "b"]
    /// fails on "a", moves to the tail, and returns true on "b".
    /// </summary>
    internal static bool ContainsName<T>(string name,
        T e,
        global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull is not null)
            {
                global::Microsoft.FSharp.Collections.FSharpList<string> list = xs1;
                global::Microsoft.FSharp.Collections.FSharpList<string> xs = list.TailOrNull;
                string x = list.HeadOrDefault;
                if (string.Equals(name, x))
                {
                    return true;
                }

                xs1 = xs;
                continue;
            }

            return false;
        }
    }

    /// <summary>
    /// Uses the same ordinal linear scan as ContainsName and returns true at the first equal
    /// element.
    /// </summary>
    internal static bool ContainsValue<T>(string name,
        T e,
        global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull is not null)
            {
                global::Microsoft.FSharp.Collections.FSharpList<string> list = xs1;
                global::Microsoft.FSharp.Collections.FSharpList<string> xs = list.TailOrNull;
                string x = list.HeadOrDefault;
                if (string.Equals(name, x))
                {
                    return true;
                }

                xs1 = xs;
                continue;
            }

            return false;
        }
    }

    /// <summary>
    /// Uses the same ordinal linear scan as ContainsName and returns true at the first equal
    /// element.
    /// </summary>
    internal static bool ContainsEntry<T>(string name,
        T e,
        global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull is not null)
            {
                global::Microsoft.FSharp.Collections.FSharpList<string> list = xs1;
                global::Microsoft.FSharp.Collections.FSharpList<string> xs = list.TailOrNull;
                string x = list.HeadOrDefault;
                if (string.Equals(name, x))
                {
                    return true;
                }

                xs1 = xs;
                continue;
            }

            return false;
        }
    }

    /// <summary>
    /// Uses the same ordinal linear scan as ContainsName and returns true at the first equal
    /// element.
    /// </summary>
    internal static bool ContainsKeyword<T>(string name,
        T e,
        global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull is not null)
            {
                global::Microsoft.FSharp.Collections.FSharpList<string> list = xs1;
                global::Microsoft.FSharp.Collections.FSharpList<string> xs = list.TailOrNull;
                string x = list.HeadOrDefault;
                if (string.Equals(name, x))
                {
                    return true;
                }

                xs1 = xs;
                continue;
            }

            return false;
        }
    }

    /// <summary>
    /// Checks the row's "of" value against the form entity-key.attribute. An attribute outside
    /// allowed becomes an S104 finding, and an unknown entity key is passed to dangling.
    /// </summary>
    internal static void ValidateEntityProperty(HostIntake.IntakeRules r,
        global::System.Collections.Generic.List<HostIntake.Finding> @out,
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> e,
        global::Microsoft.FSharp.Core.FSharpFunc<
            string,
            global::Microsoft.FSharp.Core.FSharpFunc<
                string,
                global::Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    global::Microsoft.FSharp.Core.FSharpFunc<
                        global::System.Collections.Generic.IEnumerable<
                            string>,
                        global::Microsoft.FSharp.Core.
                        Unit>>>> dangling,
        global::Microsoft.FSharp.Collections.FSharpSet<string>
        entityKeys,
        HostIntake.Row row,
        global::Microsoft.FSharp.Collections.FSharpSet<string> allowed)
    {
        string ofVal = HostIntake.ReadString(row, "of");
        // The split uses the last dot, so entity keys may contain dots. For example, "a.b.c" gives
        // entity "a.b" and attribute "c".
        int idx = ofVal.LastIndexOf('.');
        // -1 (no dot) and 0 (leading dot, as in ".x") both leave no entity key. The whole value is
        // then reported as dangling against every entity key.
        if (idx <= 0)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string>
                .InvokeFast(
                    dangling,
                    string.Concat(HostIntake.rowPath(row), "/of"),
                    "'<엔티티 키>.<속성>' 대상", ofVal, entityKeys);
        }
        else
        {
            string ek = ofVal.Substring(0, idx);
            // A trailing dot, as in "a.", gives an empty attribute, which only passes if allowed
            // contains the empty string.
            string attr = ofVal.Substring(idx + 1);
            // The attribute is checked first. A bad attribute produces only the S104 finding, and
            // the entity key is then never looked up.
            if (allowed.Contains(attr))
            {
                if (entityKeys.Contains(ek))
                {
                }
                else
                {
                    global::Microsoft.FSharp.Core.FSharpFunc<string, string>
                        .InvokeFast(
                            dangling,
                            string.Concat(HostIntake.rowPath(row), "/of"), "엔티티",
                            ek, entityKeys);
                }
            }
            else
            {
                // allowed is joined with "|" in the F# set's sorted order, so a set holding "b"
                // and "a" is listed as "a|b".
                HostIntake.AddFinding(r, @out, "S104",
                    string.Concat(HostIntake.rowPath(row), "/of"),
                    global::Microsoft.FSharp.Core.FSharpFunc<string, string>
                        .InvokeFast((
                                Microsoft.FSharp.Core.PrintfModule
                                    .PrintFormatToStringThen(
                                        new Microsoft.FSharp.Core.PrintfFormat<
                                            Microsoft.FSharp.Core.
                                            FSharpFunc<string, Microsoft.FSharp.
                                                Core.FSharpFunc<string,
                                                    string>>,
                                            Microsoft.FSharp.Core.Unit,
                                            string,
                                            string,
                                            global::System.Tuple<string,
                                                string>>(
                                            "속성 '%s' 는 %s 중 하나여야 한다"))),
                            e.Invoke(attr), string.Join("|", allowed)),
                    global::Microsoft.FSharp.Core.FSharpOption<string>.Some(
                        "of 는 '<엔티티 키>.<속성>'"));
            }
        }
    }
}
