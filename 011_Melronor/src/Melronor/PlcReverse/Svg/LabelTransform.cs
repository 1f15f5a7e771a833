/*
 * Turns a symbol name into a display label by looking it up in an optional dictionary of string
 * pairs, taking the first or second element depending on the mode. Keys are tried in order: the
 * NFC-normalized name, its normalized address form when it starts with '%', then the text after
 * its last dot. The first non-empty pick wins; otherwise the original name comes back.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Classifier;
namespace Melronor.PlcReverse.Svg;
internal static class LabelTransform
{
    internal static string ToNfc(string s)
    {
        return string.IsNullOrEmpty(s) ? s : s.Normalize(System.Text.NormalizationForm.FormC);
    }

    internal static FSharpValueOption<string> LookupPicked(System.Collections.Generic.Dictionary<string, Tuple<string, string>> m, FSharpFunc<Tuple<string, string>, string> pick, string k)
    {
        Tuple<string, string> tuple = null!;
        // Empty keys are skipped, so a step with no candidate key never matches an entry stored
        // under "". A null or empty picked element counts as a miss, so the next key is still
        // tried.
        if (!string.Equals(k, "") && m.TryGetValue(k, out tuple!))
        {
            string item = pick.Invoke(tuple);
            return string.IsNullOrEmpty(item) ? FSharpValueOption<string>.ValueNone : FSharpValueOption<string>.NewValueSome(item);
        }
        else
            return FSharpValueOption<string>.ValueNone;
    }

    internal static string lookup(System.Collections.Generic.Dictionary<string, Tuple<string, string>> m, string nameN, string name, FSharpFunc<Tuple<string, string>, string> pick)
    {
        { FSharpValueOption<string> voption_3 = LookupPicked(m, pick, nameN); if (voption_3.IsSome) return voption_3.Value; }
        // nameN is non-empty here because apply returns early on empty names, so index 0 exists.
        string k = ((nameN[0] == '%') ? LsClassifier.normalizeLsAddress(nameN) : "");
        { FSharpValueOption<string> voption_4 = LookupPicked(m, pick, k); if (voption_4.IsSome) return voption_4.Value; }
        int num = nameN.LastIndexOf('.');
        // For "Main.Motor.Speed" the last dot is at index 10, so "Speed" is tried; with no dot or
        // a leading dot this step is skipped.
        FSharpValueOption<string> num2 = ((num > 0) ? LookupPicked(m, pick, nameN.Substring(num + 1)) : FSharpValueOption<string>.ValueNone);
        { FSharpValueOption<string> voption_6 = num2; if (voption_6.IsSome) return voption_6.Value; }
        return name;
    }

    internal static string apply(LabelMode mode, FSharpOption<System.Collections.Generic.Dictionary<string, Tuple<string, string>>> map, string name)
    {
        if (string.IsNullOrEmpty(name))
            return name;
        string nameN = ToNfc(name);
        // Tag 1 picks Item1 and tag 2 picks Item2. Any other tag, or a missing map, returns the
        // original name without NFC normalization.
        switch (mode.Tag)
        {
            default:
                return name;
            case 1:
                if (map != null)
                    return lookup(map.Value, nameN, name, PickFirst.Instance);
                break;
            case 2:
                if (map != null)
                    return lookup(map.Value, nameN, name, PickSecond.Instance);
                break;
        }
        return name;
    }

    [Serializable]
    internal sealed class PickFirst : FSharpFunc<Tuple<string, string>, string>
    {
        internal PickFirst()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly PickFirst Instance = new PickFirst();
    }

    [Serializable]
    internal sealed class PickSecond : FSharpFunc<Tuple<string, string>, string>
    {
        internal PickSecond()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly PickSecond Instance = new PickSecond();
    }
}
