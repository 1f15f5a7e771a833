using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Classifier
{
    public static partial class SuffixDictionary
    {
        /// <summary>
        /// Caller-supplied suffixes for tryMatchWithExtras: command suffixes as Cmd/Command,
        /// feedback suffixes as Fb/Observe, longest suffix first (LengthComparerFactory).
        /// </summary>
        internal static Tuple<string, ApiKind, BitKind>[] buildExtras(FSharpList<string> extraCmd, FSharpList<string> extraFb)
        {
            var list = new List<Tuple<string, ApiKind, BitKind>>();
            foreach (string s in extraCmd)
                if (!string.IsNullOrWhiteSpace(s)) list.Add(Tuple.Create(s.Trim(), ApiKind.Cmd, BitKind.Command));
            foreach (string s in extraFb)
                if (!string.IsNullOrWhiteSpace(s)) list.Add(Tuple.Create(s.Trim(), ApiKind.Fb, BitKind.Observe));
            return ArrayModule.SortWith(LengthComparerFactory.Instance, list.ToArray());
        }
    }

    public static partial class BitClassifier
    {
        /// <summary>
        /// An Omron CIO point is a physical channel bit: driven as a coil it is a command, read
        /// only it is an observation, with the address as rest in both cases.
        /// </summary>
        internal static ClassifiedBit ClassifyOmronCio(string vendor, HashSet<string> coilHs, HashSet<string> condHs, string bit, VendorKind vk, Unit unitVar)
        {
            BitKind kind = coilHs.Contains(bit) ? BitKind.Command : BitKind.Observe;
            return new ClassifiedBit(bit, kind, BitKindModule.toAddressKind(kind), FSharpOption<string>.Some(bit), null, vendor, 0.9);
        }

        /// <summary>
        /// The cards route after the memory, timer and data rules of classifyWithCardsHs: the
        /// Siemens and AB device command/feedback names (as in the hybrid route), then the vendor
        /// address rules.
        /// </summary>
        internal static ClassifiedBit ClassifyWithCardsRoute(string vendor, HashSet<string> coilHs, HashSet<string> condHs, Dictionary<string, BitKind> lsCards, string bit, VendorKind vk, Unit unitVar)
        {
            BitKind kind = null;
            if (VendorRules.isSiemensDeviceCommandK(vk, bit) || VendorRules.isAbDeviceCommandK(vk, bit))
                kind = BitKind.Command;
            else if (VendorRules.isSiemensDeviceFeedbackK(vk, bit))
                kind = BitKind.Observe;
            if (kind != null)
            {
                Tuple<string, FSharpOption<string>> split = SymbolNormalizer.splitDeviceApi(bit);
                return new ClassifiedBit(bit, kind, BitKindModule.toAddressKind(kind), FSharpOption<string>.Some(split.Item1), split.Item2, vendor, 0.95);
            }
            return ClassifyByVendorRules(vendor, coilHs, condHs, lsCards, bit, vk, null);
        }
    }
}
