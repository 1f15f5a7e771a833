using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace PlantFeatures
{
    /// <summary>
    /// Holds no fields, so nothing is kept between calls; each method works only on the two
    /// records, the n and the comparer it is handed.
    /// </summary>
    static internal class AssemblyComparers
    {
        /// <summary>
        /// Orders two work executions by execIdValue, then firstScanValue, then lastScanValue, and
        /// finally by their callExecIdList lists. The first field that differs decides, so the scan
        /// bounds only matter between executions that share an exec id.
        /// </summary>
        internal static int CompareWorkExecutions(Melronor.Runtime.SilsAssemblyWorkExecution @this, Melronor.Runtime.SilsAssemblyWorkExecution obj, Unit unitVar)
        {
            int left = @this.execIdValue;
            int right = obj.execIdValue;
            // Computes the sign without subtracting the values, so it cannot overflow: for left =
            // 3 and right = 7 it is 0 - 1 = -1, for 7 and 3 it is 1 - 0 = 1, and for equal values
            // 0. A plain left - right would wrap for int.MinValue against 1 and give the wrong
            // sign.
            int execIdOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            // A nonzero order ends the comparison; both branches return the same value, and only
            // zero falls through to the next field. The same shape repeats for every key in this
            // class.
            if (execIdOrder < 0)
            {
                return execIdOrder;
            }

            if (execIdOrder > 0)
            {
                return execIdOrder;
            }

            // Scan numbers are long, and the same sign form is applied to them, so results stay
            // -1, 0 or 1 even for values far apart.
            long leftScan = @this.firstScanValue;
            long rightScan = obj.firstScanValue;
            int firstScanOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (firstScanOrder < 0)
            {
                return firstScanOrder;
            }

            if (firstScanOrder > 0)
            {
                return firstScanOrder;
            }

            // leftScan and rightScan are reused for the last scans, because the first-scan result
            // is only kept when it is zero.
            leftScan = @this.lastScanValue;
            rightScan = obj.lastScanValue;
            int lastScanOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (lastScanOrder < 0)
            {
                return lastScanOrder;
            }

            if (lastScanOrder > 0)
            {
                return lastScanOrder;
            }

            // F# lists compare lexicographically: elements are compared pairwise with
            // genericComparer, and a list that is a proper prefix of the other orders first, so
            // ["a"] comes before ["a"; "b"] and the empty list before both.
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            FSharpList<string> leftCallExecIds = @this.callExecIdList;
            FSharpList<string> rightCallExecIds = obj.callExecIdList;
            // The list result is returned as is. Its magnitude is whatever the element comparison
            // gives, so callers must test only its sign.
            return leftCallExecIds.CompareTo(rightCallExecIds, genericComparer);
        }

        /// <summary>
        /// Same key order as CompareWorkExecutions, but the callExecIdList comparison uses the
        /// supplied comp instead of the F# generic comparer, so a caller ordering a larger
        /// structure can keep one comparer throughout. The int and long fields are compared
        /// directly and ignore comp.
        /// </summary>
        internal static int CompareWorkExecutionsWithComparer(IComparer comp, Melronor.Runtime.SilsAssemblyWorkExecution @this, Melronor.Runtime.SilsAssemblyWorkExecution objTemp, Unit unitVar)
        {
            int left = @this.execIdValue;
            int right = objTemp.execIdValue;
            int execIdOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (execIdOrder < 0)
            {
                return execIdOrder;
            }

            if (execIdOrder > 0)
            {
                return execIdOrder;
            }

            long leftScan = @this.firstScanValue;
            long rightScan = objTemp.firstScanValue;
            int firstScanOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (firstScanOrder < 0)
            {
                return firstScanOrder;
            }

            if (firstScanOrder > 0)
            {
                return firstScanOrder;
            }

            leftScan = @this.lastScanValue;
            rightScan = objTemp.lastScanValue;
            int lastScanOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (lastScanOrder < 0)
            {
                return lastScanOrder;
            }

            if (lastScanOrder > 0)
            {
                return lastScanOrder;
            }

            // No GenericComparer is fetched here; comp alone orders the call exec id strings. A
            // comparer with different string rules therefore changes the list order but never the
            // exec id or scan order above.
            FSharpList<string> leftCallExecIds = @this.callExecIdList;
            FSharpList<string> rightCallExecIds = objTemp.callExecIdList;
            return leftCallExecIds.CompareTo(rightCallExecIds, comp);
        }

        /// <summary>
        /// Second half of the witness ordering begun by CompareParentWitnessPrefix. A positive n is
        /// returned unchanged; otherwise the handoff fields decide, in the order work id, exec id,
        /// sensor id, eye-seen scan. The prefix returns a negative root order itself, so it only
        /// calls this with n of 0 or 1.
        /// </summary>
        internal static int CompareParentWitnessSuffix(Melronor.Runtime.SilsAssemblyParentWitness @this, Melronor.Runtime.SilsAssemblyParentWitness obj, int n, Unit unitVar)
        {
            // Only a positive n stops here. An n of zero means the earlier fields tied, and the
            // handoff fields below break the tie.
            if (n > 0)
            {
                return n;
            }

            // string.CompareOrdinal compares UTF-16 code units without culture rules. A null
            // string orders before any non-null string, and two nulls tie.
            int workIdOrder = string.CompareOrdinal(@this.HandoffWorkIdBacking, obj.HandoffWorkIdBacking);
            if (workIdOrder < 0)
            {
                // The ordinal result can be any negative or positive number, not just -1 or 1, and
                // it is returned unchanged to the caller.
                return workIdOrder;
            }

            if (workIdOrder > 0)
            {
                return workIdOrder;
            }

            // Exec ids are ints and use the overflow-free sign form, unlike the string keys on
            // either side, whose raw ordinal value passes through.
            int left = @this.HandoffExecIdBacking;
            int right = obj.HandoffExecIdBacking;
            int execIdOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (execIdOrder < 0)
            {
                return execIdOrder;
            }

            if (execIdOrder > 0)
            {
                return execIdOrder;
            }

            int sensorIdOrder = string.CompareOrdinal(@this.HandoffSensorIdBacking, obj.HandoffSensorIdBacking);
            if (sensorIdOrder < 0)
            {
                return sensorIdOrder;
            }

            if (sensorIdOrder > 0)
            {
                return sensorIdOrder;
            }

            // The eye-seen scan is the final key of this chain, compared as a long by sign.
            long leftScan = @this.HandoffEyeSeenAtScanBacking;
            long rightScan = obj.HandoffEyeSeenAtScanBacking;
            // The last sign is returned even when zero, which means the witnesses tie on every
            // field this chain reads. RoleBacking and ComponentBindingIdBacking are not among
            // those fields.
            return ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
        }

        /// <summary>
        /// Compares PhysicalProductIdBacking, ProductTypeBacking, LotIdBacking and RootIdBacking in
        /// that order, then hands the root order to CompareParentWitnessSuffix for the handoff
        /// fields. A positive n from an earlier stage is returned at once, as in the suffix.
        /// </summary>
        internal static int CompareParentWitnessPrefix(Melronor.Runtime.SilsAssemblyParentWitness @this, Melronor.Runtime.SilsAssemblyParentWitness obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            // Product id is the leading key of this chain, so witnesses for different products are
            // ordered before lot or root are read.
            int productIdOrder = string.CompareOrdinal(@this.PhysicalProductIdBacking, obj.PhysicalProductIdBacking);
            if (productIdOrder < 0)
            {
                return productIdOrder;
            }

            if (productIdOrder > 0)
            {
                return productIdOrder;
            }

            int productTypeOrder = string.CompareOrdinal(@this.ProductTypeBacking, obj.ProductTypeBacking);
            if (productTypeOrder < 0)
            {
                return productTypeOrder;
            }

            if (productTypeOrder > 0)
            {
                return productTypeOrder;
            }

            int lotIdOrder = string.CompareOrdinal(@this.LotIdBacking, obj.LotIdBacking);
            if (lotIdOrder < 0)
            {
                return lotIdOrder;
            }

            if (lotIdOrder > 0)
            {
                return lotIdOrder;
            }

            // Root ids compare as ints; for 2 against 9 the order is -1, and the method returns at
            // once.
            int left = @this.RootIdBacking;
            int right = obj.RootIdBacking;
            int rootIdOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            // A negative root order returns here. Zero or one is passed as n to the suffix, which
            // returns 1 at once and treats 0 as a tie to break. For roots 4 and 2 the order is 1,
            // and the suffix returns 1 without reading the handoff fields.
            if (rootIdOrder < 0)
            {
                return rootIdOrder;
            }

            return CompareParentWitnessSuffix(@this, obj, rootIdOrder, null);
        }

        /// <summary>
        /// Orders witnesses by RootIdBacking first, then the handoff work id, exec id, sensor id
        /// and eye-seen scan. CompareParentWitnessesByName calls it to finish once its string
        /// fields tie; it takes no n, so its result is final.
        /// </summary>
        internal static int CompareParentWitnessesByCounter(Melronor.Runtime.SilsAssemblyParentWitness @this, Melronor.Runtime.SilsAssemblyParentWitness objTemp, Unit unitVar)
        {
            int left = @this.RootIdBacking;
            int right = objTemp.RootIdBacking;
            int rootIdOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (rootIdOrder < 0)
            {
                return rootIdOrder;
            }

            if (rootIdOrder > 0)
            {
                return rootIdOrder;
            }

            // After a root tie, the handoff work id string decides next, ordinally.
            int workIdOrder = string.CompareOrdinal(@this.HandoffWorkIdBacking, objTemp.HandoffWorkIdBacking);
            if (workIdOrder < 0)
            {
                return workIdOrder;
            }

            if (workIdOrder > 0)
            {
                return workIdOrder;
            }

            // left and right are reused for the handoff exec id, since the root comparison is
            // settled by this point.
            left = @this.HandoffExecIdBacking;
            right = objTemp.HandoffExecIdBacking;
            int execIdOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (execIdOrder < 0)
            {
                return execIdOrder;
            }

            if (execIdOrder > 0)
            {
                return execIdOrder;
            }

            int sensorIdOrder = string.CompareOrdinal(@this.HandoffSensorIdBacking, objTemp.HandoffSensorIdBacking);
            if (sensorIdOrder < 0)
            {
                return sensorIdOrder;
            }

            if (sensorIdOrder > 0)
            {
                return sensorIdOrder;
            }

            // The long eye-seen scan is the last key, and its sign is returned even when zero.
            long leftScan = @this.HandoffEyeSeenAtScanBacking;
            long rightScan = objTemp.HandoffEyeSeenAtScanBacking;
            return ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
        }

        /// <summary>
        /// Compares ComponentBindingIdBacking, PhysicalProductIdBacking, ProductTypeBacking and
        /// LotIdBacking ordinally. On a full tie it falls through to
        /// CompareParentWitnessesByCounter for the root and handoff fields. A positive n returns at
        /// once, and n of zero or below lets the comparison run.
        /// </summary>
        internal static int CompareParentWitnessesByName(Melronor.Runtime.SilsAssemblyParentWitness @this, Melronor.Runtime.SilsAssemblyParentWitness objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            // Binding id leads this ordering, so witnesses under different bindings never get as
            // far as product, type or lot.
            int bindingIdOrder = string.CompareOrdinal(@this.ComponentBindingIdBacking, objTemp.ComponentBindingIdBacking);
            if (bindingIdOrder < 0)
            {
                return bindingIdOrder;
            }

            if (bindingIdOrder > 0)
            {
                return bindingIdOrder;
            }

            int productIdOrder = string.CompareOrdinal(@this.PhysicalProductIdBacking, objTemp.PhysicalProductIdBacking);
            if (productIdOrder < 0)
            {
                return productIdOrder;
            }

            if (productIdOrder > 0)
            {
                return productIdOrder;
            }

            int productTypeOrder = string.CompareOrdinal(@this.ProductTypeBacking, objTemp.ProductTypeBacking);
            if (productTypeOrder < 0)
            {
                return productTypeOrder;
            }

            if (productTypeOrder > 0)
            {
                return productTypeOrder;
            }

            // Lot id is the last string key here; a tie hands over to the counter chain.
            int lotIdOrder = string.CompareOrdinal(@this.LotIdBacking, objTemp.LotIdBacking);
            if (lotIdOrder < 0)
            {
                return lotIdOrder;
            }

            if (lotIdOrder > 0)
            {
                return lotIdOrder;
            }

            // The counter chain is called without n, so its result, including 0, is what this
            // method returns.
            return CompareParentWitnessesByCounter(@this, objTemp, null);
        }

        /// <summary>
        /// Folds ten fields into one int, starting from 0, in the order eye-seen scan, sensor id,
        /// handoff exec id, work id, root id, lot id, product type, product id, binding id, role.
        /// Each step is hash = C + (fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)) with the
        /// same constant C, so the first step from 0 gives C + fieldHash. Because earlier values
        /// are shifted, swapping values between two fields usually changes the result.
        /// </summary>
        internal static int GetParentWitnessHash(Melronor.Runtime.SilsAssemblyParentWitness @this, Unit unitVar)
        {
            int hash = 0;
            long scan = @this.HandoffEyeSeenAtScanBacking;
            // The long scan is folded to 32 bits by XOR of its low and high halves: scan 5 gives 5
            // ^ 0 = 5, and scan 4294967299 (2^32 + 3) gives 3 ^ 1 = 2. hash >> 2 is an arithmetic
            // shift, so a negative hash keeps its sign bit.
            hash = -1640531527 + (((int)scan ^ (int)(scan >> 32)) + ((hash << 6) + (hash >> 2)));
            string text = @this.HandoffSensorIdBacking;
            // A null string contributes 0 rather than throwing. string.GetHashCode can differ
            // between processes, so this hash is only meaningful within one run and must not be
            // stored.
            int textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            // Int fields are added as their own value, with no separate hash step, before the
            // shift-and-add mix.
            hash = -1640531527 + (@this.HandoffExecIdBacking + ((hash << 6) + (hash >> 2)));
            text = @this.HandoffWorkIdBacking;
            textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.RootIdBacking + ((hash << 6) + (hash >> 2)));
            text = @this.LotIdBacking;
            textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            text = @this.ProductTypeBacking;
            textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            text = @this.PhysicalProductIdBacking;
            textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            text = @this.ComponentBindingIdBacking;
            textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            // RoleBacking is mixed last. ExtendedParentWitnessEquals is the equality test that
            // covers the same ten fields as this hash.
            text = @this.RoleBacking;
            textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            // The shifts and additions wrap around in an unchecked context; under checked
            // arithmetic these lines would throw on overflow instead.
            return hash;
        }

        /// <summary>
        /// Structural equality over nine fields: binding id, product id, product type, lot id, root
        /// id, handoff work id, handoff exec id, handoff sensor id and eye-seen scan. They are
        /// tested in that order and the test stops at the first mismatch. RoleBacking is not
        /// compared here; ExtendedParentWitnessEquals adds it.
        /// </summary>
        internal static bool ParentWitnessEquals(Melronor.Runtime.SilsAssemblyParentWitness @this, Melronor.Runtime.SilsAssemblyParentWitness obj, Unit unitVar)
        {
            // Static string.Equals is ordinal and tolerates null: two nulls are equal, and a null
            // against a non-null string is not.
            if (string.Equals(@this.ComponentBindingIdBacking, obj.ComponentBindingIdBacking))
            {
                if (string.Equals(@this.PhysicalProductIdBacking, obj.PhysicalProductIdBacking))
                {
                    if (string.Equals(@this.ProductTypeBacking, obj.ProductTypeBacking))
                    {
                        if (string.Equals(@this.LotIdBacking, obj.LotIdBacking))
                        {
                            if (@this.RootIdBacking == obj.RootIdBacking)
                            {
                                if (string.Equals(@this.HandoffWorkIdBacking, obj.HandoffWorkIdBacking))
                                {
                                    if (@this.HandoffExecIdBacking == obj.HandoffExecIdBacking)
                                    {
                                        if (string.Equals(@this.HandoffSensorIdBacking, obj.HandoffSensorIdBacking))
                                        {
                                            // All earlier fields matched, so the long scan
                                            // comparison alone decides the result.
                                            return @this.HandoffEyeSeenAtScanBacking == obj.HandoffEyeSeenAtScanBacking;
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Same chain as ParentWitnessEquals with RoleBacking checked first. It therefore covers
        /// exactly the ten fields GetParentWitnessHash mixes, and two witnesses equal here get
        /// equal hashes within one process.
        /// </summary>
        internal static bool ExtendedParentWitnessEquals(Melronor.Runtime.SilsAssemblyParentWitness @this, Melronor.Runtime.SilsAssemblyParentWitness obj, Unit unitVar)
        {
            if (string.Equals(@this.RoleBacking, obj.RoleBacking))
            {
                if (string.Equals(@this.ComponentBindingIdBacking, obj.ComponentBindingIdBacking))
                {
                    if (string.Equals(@this.PhysicalProductIdBacking, obj.PhysicalProductIdBacking))
                    {
                        if (string.Equals(@this.ProductTypeBacking, obj.ProductTypeBacking))
                        {
                            if (string.Equals(@this.LotIdBacking, obj.LotIdBacking))
                            {
                                if (@this.RootIdBacking == obj.RootIdBacking)
                                {
                                    if (string.Equals(@this.HandoffWorkIdBacking, obj.HandoffWorkIdBacking))
                                    {
                                        if (@this.HandoffExecIdBacking == obj.HandoffExecIdBacking)
                                        {
                                            if (string.Equals(@this.HandoffSensorIdBacking, obj.HandoffSensorIdBacking))
                                            {
                                                return @this.HandoffEyeSeenAtScanBacking == obj.HandoffEyeSeenAtScanBacking;
                                            }

                                            return false;
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Orders genealogies by MarriageWorkIdBacking (ordinal), MarriageExecIdBacking,
        /// MarriedAtScanBacking and then the ParentsBacking witness lists. Each step is taken only
        /// when the earlier ones tie. A positive n, the result of fields compared before this call,
        /// is returned unchanged.
        /// </summary>
        internal static int CompareGenealogies(Melronor.Runtime.SilsAssemblyGenealogy @this, Melronor.Runtime.SilsAssemblyGenealogy obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            // The marriage work id is an ordinal string key, compared before the int exec id.
            int workIdOrder = string.CompareOrdinal(@this.MarriageWorkIdBacking, obj.MarriageWorkIdBacking);
            if (workIdOrder < 0)
            {
                return workIdOrder;
            }

            if (workIdOrder > 0)
            {
                return workIdOrder;
            }

            int left = @this.MarriageExecIdBacking;
            int right = obj.MarriageExecIdBacking;
            int execIdOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (execIdOrder < 0)
            {
                return execIdOrder;
            }

            if (execIdOrder > 0)
            {
                return execIdOrder;
            }

            // MarriedAtScanBacking is the last scalar key; the parent lists are only compared when
            // all three scalars tie.
            long leftScan = @this.MarriedAtScanBacking;
            long rightScan = obj.MarriedAtScanBacking;
            int scanOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (scanOrder < 0)
            {
                return scanOrder;
            }

            if (scanOrder > 0)
            {
                return scanOrder;
            }

            // The parent lists are compared element by element with the F# generic comparer, which
            // defers to whatever ordering the witness type provides. A genealogy whose parent list
            // is a prefix of the other's orders first.
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            FSharpList<Melronor.Runtime.SilsAssemblyParentWitness> leftParents = @this.ParentsBacking;
            FSharpList<Melronor.Runtime.SilsAssemblyParentWitness> rightParents = obj.ParentsBacking;
            return leftParents.CompareTo(rightParents, genericComparer);
        }

        /// <summary>
        /// Same order as CompareGenealogies, but the parent lists use the supplied comp, so a
        /// custom comparer reaches every witness pair.
        /// </summary>
        internal static int CompareGenealogiesWithComparer(IComparer comp, Melronor.Runtime.SilsAssemblyGenealogy @this, Melronor.Runtime.SilsAssemblyGenealogy objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int workIdOrder = string.CompareOrdinal(@this.MarriageWorkIdBacking, objTemp.MarriageWorkIdBacking);
            if (workIdOrder < 0)
            {
                return workIdOrder;
            }

            if (workIdOrder > 0)
            {
                return workIdOrder;
            }

            int left = @this.MarriageExecIdBacking;
            int right = objTemp.MarriageExecIdBacking;
            int execIdOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (execIdOrder < 0)
            {
                return execIdOrder;
            }

            if (execIdOrder > 0)
            {
                return execIdOrder;
            }

            long leftScan = @this.MarriedAtScanBacking;
            long rightScan = objTemp.MarriedAtScanBacking;
            int scanOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (scanOrder < 0)
            {
                return scanOrder;
            }

            if (scanOrder > 0)
            {
                return scanOrder;
            }

            FSharpList<Melronor.Runtime.SilsAssemblyParentWitness> leftParents = @this.ParentsBacking;
            FSharpList<Melronor.Runtime.SilsAssemblyParentWitness> rightParents = objTemp.ParentsBacking;
            return leftParents.CompareTo(rightParents, comp);
        }

        /// <summary>
        /// Orders rejections by CodeBacking (ordinal), ScanBacking, WorkIdBacking, the
        /// SubjectIdsBacking list and finally DetailBacking. SequenceBacking, which
        /// GetRejectionHash mixes in, is not a key, so two rejections that differ only in sequence
        /// compare as 0.
        /// </summary>
        internal static int CompareRejections(Melronor.Runtime.SilsAssemblyRejection @this, Melronor.Runtime.SilsAssemblyRejection obj, Unit unitVar)
        {
            int codeOrder = string.CompareOrdinal(@this.CodeBacking, obj.CodeBacking);
            if (codeOrder < 0)
            {
                return codeOrder;
            }

            if (codeOrder > 0)
            {
                return codeOrder;
            }

            // The scan is compared second, so rejections with the same code are ordered by when
            // they were recorded in scan terms.
            long leftScan = @this.ScanBacking;
            long rightScan = obj.ScanBacking;
            int scanOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (scanOrder < 0)
            {
                return scanOrder;
            }

            if (scanOrder > 0)
            {
                return scanOrder;
            }

            // WorkIdBacking goes through the F# generic comparison rather than a typed one, so the
            // structural ordering of the field's own type applies.
            int workIdOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.WorkIdBacking, obj.WorkIdBacking);
            if (workIdOrder < 0)
            {
                return workIdOrder;
            }

            if (workIdOrder > 0)
            {
                return workIdOrder;
            }

            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            // When code, scan and work id tie, subject lists decide: subjects ["s1"] order before
            // ["s1"; "s2"], and any earlier differing id decides before length does.
            FSharpList<string> leftSubjectIds = @this.SubjectIdsBacking;
            FSharpList<string> rightSubjectIds = obj.SubjectIdsBacking;
            int subjectIdsOrder = leftSubjectIds.CompareTo(rightSubjectIds, genericComparer);
            if (subjectIdsOrder < 0)
            {
                return subjectIdsOrder;
            }

            if (subjectIdsOrder > 0)
            {
                return subjectIdsOrder;
            }

            // DetailBacking is the final key; its ordinal result is returned even when it is 0.
            return string.CompareOrdinal(@this.DetailBacking, obj.DetailBacking);
        }

        /// <summary>
        /// Same five keys as CompareRejections, with comp replacing the generic comparer for the
        /// work id and the subject list.
        /// </summary>
        internal static int CompareRejectionsWithComparer(IComparer comp, Melronor.Runtime.SilsAssemblyRejection @this, Melronor.Runtime.SilsAssemblyRejection objTemp, Unit unitVar)
        {
            int codeOrder = string.CompareOrdinal(@this.CodeBacking, objTemp.CodeBacking);
            if (codeOrder < 0)
            {
                return codeOrder;
            }

            if (codeOrder > 0)
            {
                return codeOrder;
            }

            long leftScan = @this.ScanBacking;
            long rightScan = objTemp.ScanBacking;
            int scanOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (scanOrder < 0)
            {
                return scanOrder;
            }

            if (scanOrder > 0)
            {
                return scanOrder;
            }

            // comp is used for WorkIdBacking and again for the subject list below. The code and
            // detail strings are still compared ordinally, whatever comp does.
            int workIdOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.WorkIdBacking, objTemp.WorkIdBacking);
            if (workIdOrder < 0)
            {
                return workIdOrder;
            }

            if (workIdOrder > 0)
            {
                return workIdOrder;
            }

            FSharpList<string> leftSubjectIds = @this.SubjectIdsBacking;
            FSharpList<string> rightSubjectIds = objTemp.SubjectIdsBacking;
            int subjectIdsOrder = leftSubjectIds.CompareTo(rightSubjectIds, comp);
            if (subjectIdsOrder < 0)
            {
                return subjectIdsOrder;
            }

            if (subjectIdsOrder > 0)
            {
                return subjectIdsOrder;
            }

            return string.CompareOrdinal(@this.DetailBacking, objTemp.DetailBacking);
        }

        /// <summary>
        /// Mixes detail, subject ids, work id, scan, code and sequence, in that order, with the
        /// same step as GetParentWitnessHash. The list and WorkIdBacking are hashed through comp,
        /// while the two strings use string.GetHashCode directly, so comp cannot change how code or
        /// detail contribute.
        /// </summary>
        internal static int GetRejectionHash(IEqualityComparer comp, Melronor.Runtime.SilsAssemblyRejection @this, Unit unitVar)
        {
            int hash = 0;
            string text = @this.DetailBacking;
            int textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            // The subject id list is hashed structurally through comp; a null or absent element
            // does not stop the fold.
            hash = -1640531527 + (@this.SubjectIdsBacking.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            // WorkIdBacking is hashed by F# generic hashing through comp, so the comparer's
            // hashing rules apply to it.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.WorkIdBacking) + ((hash << 6) + (hash >> 2)));
            long scan = @this.ScanBacking;
            // The same 64-to-32-bit XOR fold is used as for the witness scans.
            hash = -1640531527 + (((int)scan ^ (int)(scan >> 32)) + ((hash << 6) + (hash >> 2)));
            text = @this.CodeBacking;
            textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            // SequenceBacking, an int, is added directly as the final step.
            hash = -1640531527 + (@this.SequenceBacking + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Orders events by rootId, scan, workId, execId and detail. workId and execId use the F#
        /// generic comparer, and detail is compared ordinally. subjectId and kind, which
        /// GetEventHash mixes in, are not keys.
        /// </summary>
        internal static int CompareEvents(Melronor.Runtime.SilsAssemblyEvent @this, Melronor.Runtime.SilsAssemblyEvent obj, Unit unitVar)
        {
            int left = @this.rootId;
            int right = obj.rootId;
            int rootIdOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (rootIdOrder < 0)
            {
                return rootIdOrder;
            }

            if (rootIdOrder > 0)
            {
                return rootIdOrder;
            }

            // scan is compared by sign after rootId, so two events at the same scan on different
            // roots are ordered by root.
            long leftScan = @this.scan;
            long rightScan = obj.scan;
            int scanOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (scanOrder < 0)
            {
                return scanOrder;
            }

            if (scanOrder > 0)
            {
                return scanOrder;
            }

            // workId and execId are compared generically, so their own types' structural orders
            // apply, including for null values.
            int workIdOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.workId, obj.workId);
            if (workIdOrder < 0)
            {
                return workIdOrder;
            }

            if (workIdOrder > 0)
            {
                return workIdOrder;
            }

            int execIdOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.execId, obj.execId);
            if (execIdOrder < 0)
            {
                return execIdOrder;
            }

            if (execIdOrder > 0)
            {
                return execIdOrder;
            }

            // detail is the final key, and its raw ordinal result is returned.
            return string.CompareOrdinal(@this.detail, obj.detail);
        }

        /// <summary>
        /// Same keys as CompareEvents; comp replaces the generic comparer for workId and execId
        /// only.
        /// </summary>
        internal static int CompareEventsWithComparer(IComparer comp, Melronor.Runtime.SilsAssemblyEvent @this, Melronor.Runtime.SilsAssemblyEvent objTemp, Unit unitVar)
        {
            int left = @this.rootId;
            int right = objTemp.rootId;
            int rootIdOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (rootIdOrder < 0)
            {
                return rootIdOrder;
            }

            if (rootIdOrder > 0)
            {
                return rootIdOrder;
            }

            long leftScan = @this.scan;
            long rightScan = objTemp.scan;
            int scanOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (scanOrder < 0)
            {
                return scanOrder;
            }

            if (scanOrder > 0)
            {
                return scanOrder;
            }

            int workIdOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.workId, objTemp.workId);
            if (workIdOrder < 0)
            {
                return workIdOrder;
            }

            if (workIdOrder > 0)
            {
                return workIdOrder;
            }

            int execIdOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.execId, objTemp.execId);
            if (execIdOrder < 0)
            {
                return execIdOrder;
            }

            if (execIdOrder > 0)
            {
                return execIdOrder;
            }

            return string.CompareOrdinal(@this.detail, objTemp.detail);
        }

        /// <summary>
        /// Mixes detail, execId, workId, scan, rootId, subjectId and kind, in that order, starting
        /// from 0. execId and workId are hashed through comp, and the strings through
        /// string.GetHashCode, with null giving 0.
        /// </summary>
        internal static int GetEventHash(IEqualityComparer comp, Melronor.Runtime.SilsAssemblyEvent @this, Unit unitVar)
        {
            int hash = 0;
            string text = @this.detail;
            int textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.execId) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.workId) + ((hash << 6) + (hash >> 2)));
            long scan = @this.scan;
            hash = -1640531527 + (((int)scan ^ (int)(scan >> 32)) + ((hash << 6) + (hash >> 2)));
            // rootId is an int and is added directly.
            hash = -1640531527 + (@this.rootId + ((hash << 6) + (hash >> 2)));
            text = @this.subjectId;
            textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            // kind is the last field mixed, after subjectId.
            text = @this.kind;
            textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Orders physical readings by length, mass and then the primary and secondary eye flags.
        /// It also forms the tail of ComparePhysicalsWithPrefix, which compares position and
        /// velocity first. Neither method compares conveyorId or the id strings.
        /// </summary>
        internal static int ComparePhysicals(Melronor.Runtime.SilsAssemblyPhysical @this, Melronor.Runtime.SilsAssemblyPhysical obj, Unit unitVar)
        {
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            double left = @this.length;
            double right = obj.length;
            int lengthOrder;
            // The three explicit tests cover every pair of ordinary doubles. When none of <, > or
            // == holds, at least one value is NaN, and the F# generic comparer decides instead.
            if (left < right)
            {
                lengthOrder = -1;
            }
            else if (left > right)
            {
                lengthOrder = 1;
            }
            else if (left == right)
            {
                lengthOrder = 0;
            }
            else
            {
                // genericComparer is fetched once at the top and reused for each NaN fallback in
                // this method.
                lengthOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, left, right);
            }

            if (lengthOrder < 0)
            {
                return lengthOrder;
            }

            if (lengthOrder > 0)
            {
                return lengthOrder;
            }

            // mass is the second key; it is only read when the lengths compare as 0.
            left = @this.mass;
            right = obj.mass;
            int massOrder;
            if (left < right)
            {
                massOrder = -1;
            }
            else if (left > right)
            {
                massOrder = 1;
            }
            else if (left == right)
            {
                massOrder = 0;
            }
            else
            {
                massOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, left, right);
            }

            if (massOrder < 0)
            {
                return massOrder;
            }

            if (massOrder > 0)
            {
                return massOrder;
            }

            bool leftEye = @this.primaryEyeRaw;
            bool rightEye = obj.primaryEyeRaw;
            // Booleans map to 0 and 1, so true against false gives 1 - 0 = 1, false against true
            // gives -1, and false sorts first.
            int primaryEyeOrder = (leftEye ? 1 : 0) - (rightEye ? 1 : 0);
            if (primaryEyeOrder < 0)
            {
                return primaryEyeOrder;
            }

            if (primaryEyeOrder > 0)
            {
                return primaryEyeOrder;
            }

            leftEye = @this.secondaryEyeRaw;
            rightEye = obj.secondaryEyeRaw;
            // The secondary flag's difference is the final result: readings equal in length, mass
            // and primary eye, with secondary flags true and false, give 1.
            return (leftEye ? 1 : 0) - (rightEye ? 1 : 0);
        }

        /// <summary>
        /// Compares position, then velocity, with the same NaN fallback, and hands a full tie to
        /// ComparePhysicals. A positive n from an earlier stage returns at once.
        /// </summary>
        internal static int ComparePhysicalsWithPrefix(Melronor.Runtime.SilsAssemblyPhysical @this, Melronor.Runtime.SilsAssemblyPhysical obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            // position leads this ordering and velocity follows; length and mass only matter once
            // both tie.
            double left = @this.position;
            double right = obj.position;
            int positionOrder;
            if (left < right)
            {
                positionOrder = -1;
            }
            else if (left > right)
            {
                positionOrder = 1;
            }
            else if (left == right)
            {
                positionOrder = 0;
            }
            else
            {
                positionOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, left, right);
            }

            if (positionOrder < 0)
            {
                return positionOrder;
            }

            if (positionOrder > 0)
            {
                return positionOrder;
            }

            left = @this.velocity;
            right = obj.velocity;
            int velocityOrder;
            if (left < right)
            {
                velocityOrder = -1;
            }
            else if (left > right)
            {
                velocityOrder = 1;
            }
            else if (left == right)
            {
                velocityOrder = 0;
            }
            else
            {
                velocityOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, left, right);
            }

            if (velocityOrder < 0)
            {
                return velocityOrder;
            }

            if (velocityOrder > 0)
            {
                return velocityOrder;
            }

            // ComparePhysicals is called without n, so its result is final.
            return ComparePhysicals(@this, obj, null);
        }

        /// <summary>
        /// Same order as ComparePhysicals. comp is consulted only for a NaN pair, because ordinary
        /// doubles and the bool flags are compared directly.
        /// </summary>
        internal static int ComparePhysicalsWithComparer(IComparer comp, Melronor.Runtime.SilsAssemblyPhysical @this, Melronor.Runtime.SilsAssemblyPhysical objTemp, Unit unitVar)
        {
            double left = @this.length;
            double right = objTemp.length;
            int lengthOrder;
            if (left < right)
            {
                lengthOrder = -1;
            }
            else if (left > right)
            {
                lengthOrder = 1;
            }
            else if (left == right)
            {
                lengthOrder = 0;
            }
            else
            {
                // In this variant the NaN fallback goes to comp, so a custom comparer decides
                // where NaN orders.
                lengthOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
            }

            if (lengthOrder < 0)
            {
                return lengthOrder;
            }

            if (lengthOrder > 0)
            {
                return lengthOrder;
            }

            left = @this.mass;
            right = objTemp.mass;
            int massOrder;
            if (left < right)
            {
                massOrder = -1;
            }
            else if (left > right)
            {
                massOrder = 1;
            }
            else if (left == right)
            {
                massOrder = 0;
            }
            else
            {
                massOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
            }

            if (massOrder < 0)
            {
                return massOrder;
            }

            if (massOrder > 0)
            {
                return massOrder;
            }

            bool leftEye = @this.primaryEyeRaw;
            bool rightEye = objTemp.primaryEyeRaw;
            int primaryEyeOrder = (leftEye ? 1 : 0) - (rightEye ? 1 : 0);
            if (primaryEyeOrder < 0)
            {
                return primaryEyeOrder;
            }

            if (primaryEyeOrder > 0)
            {
                return primaryEyeOrder;
            }

            leftEye = @this.secondaryEyeRaw;
            rightEye = objTemp.secondaryEyeRaw;
            return (leftEye ? 1 : 0) - (rightEye ? 1 : 0);
        }

        /// <summary>
        /// Comparer-passing counterpart of ComparePhysicalsWithPrefix: position, then velocity,
        /// then ComparePhysicalsWithComparer with the same comp.
        /// </summary>
        internal static int ComparePhysicalsWithComparerPrefix(IComparer comp, Melronor.Runtime.SilsAssemblyPhysical @this, Melronor.Runtime.SilsAssemblyPhysical objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            double left = @this.position;
            double right = objTemp.position;
            int positionOrder;
            if (left < right)
            {
                positionOrder = -1;
            }
            else if (left > right)
            {
                positionOrder = 1;
            }
            else if (left == right)
            {
                positionOrder = 0;
            }
            else
            {
                positionOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
            }

            if (positionOrder < 0)
            {
                return positionOrder;
            }

            if (positionOrder > 0)
            {
                return positionOrder;
            }

            left = @this.velocity;
            right = objTemp.velocity;
            int velocityOrder;
            if (left < right)
            {
                velocityOrder = -1;
            }
            else if (left > right)
            {
                velocityOrder = 1;
            }
            else if (left == right)
            {
                velocityOrder = 0;
            }
            else
            {
                velocityOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
            }

            if (velocityOrder < 0)
            {
                return velocityOrder;
            }

            if (velocityOrder > 0)
            {
                return velocityOrder;
            }

            // The same comp is passed on, so the tail's NaN fallback follows the same rules as the
            // one above.
            return ComparePhysicalsWithComparer(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Mixes ten fields, in the order secondary eye, primary eye, mass, length, velocity,
        /// position, conveyorId, physicalProductId, instanceId and runId. The doubles and
        /// conveyorId are hashed through comp, and the three strings use string.GetHashCode, with
        /// null giving 0.
        /// </summary>
        internal static int GetPhysicalHash(IEqualityComparer comp, Melronor.Runtime.SilsAssemblyPhysical @this, Unit unitVar)
        {
            int hash = 0;
            // true adds 1 and false adds 0 before mixing; from the starting hash of 0, this step
            // yields C + 1 or C.
            hash = -1640531527 + ((@this.secondaryEyeRaw ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.primaryEyeRaw ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.mass) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.length) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.velocity) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.position) + ((hash << 6) + (hash >> 2)));
            // conveyorId is hashed generically through comp, so its type's structural hash
            // applies.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.conveyorId) + ((hash << 6) + (hash >> 2)));
            string text = @this.physicalProductId;
            int textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            text = @this.instanceId;
            textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            text = @this.runId;
            textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Checks instanceId, physicalProductId, conveyorId (through comp), position, velocity,
        /// length, mass and both eye flags. The doubles use ==, so a NaN in the same field of both
        /// readings makes them unequal here.
        /// </summary>
        internal static bool PhysicalsEqualWithComparer(Melronor.Runtime.SilsAssemblyPhysical @this, Melronor.Runtime.SilsAssemblyPhysical obj, IEqualityComparer comp, Unit unitVar)
        {
            if (string.Equals(@this.instanceId, obj.instanceId))
            {
                if (string.Equals(@this.physicalProductId, obj.physicalProductId))
                {
                    // conveyorId alone goes through comp; the doubles below use plain ==.
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.conveyorId, obj.conveyorId))
                    {
                        // == is false for any NaN and true for 0.0 against -0.0, so those two
                        // zeros count as the same position.
                        if (@this.position == obj.position)
                        {
                            if (@this.velocity == obj.velocity)
                            {
                                if (@this.length == obj.length)
                                {
                                    if (@this.mass == obj.mass)
                                    {
                                        if (@this.primaryEyeRaw == obj.primaryEyeRaw)
                                        {
                                            return @this.secondaryEyeRaw == obj.secondaryEyeRaw;
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Compares only velocity, length, mass and the two eye flags; position, conveyorId and the
        /// id strings are not read. Unlike PhysicalsEqualWithComparer, it treats NaN as equal to
        /// NaN.
        /// </summary>
        internal static bool PhysicalsEqual(Melronor.Runtime.SilsAssemblyPhysical @this, Melronor.Runtime.SilsAssemblyPhysical obj, Unit unitVar)
        {
            double left = @this.velocity;
            double right = obj.velocity;
            bool velocityEqual;
            if (left == right)
            {
                velocityEqual = true;
            }
            else if (left != left)
            {
                velocityEqual = !(right == right);
            }
            else
            {
                velocityEqual = false;
            }

            if (velocityEqual)
            {
                left = @this.length;
                right = obj.length;
                bool lengthEqual;
                if (left == right)
                {
                    lengthEqual = true;
                }
                else if (left != left)
                {
                    lengthEqual = !(right == right);
                }
                else
                {
                    lengthEqual = false;
                }

                if (lengthEqual)
                {
                    left = @this.mass;
                    right = obj.mass;
                    bool massEqual;
                    if (left == right)
                    {
                        massEqual = true;
                    }
                    else if (left != left)
                    {
                        massEqual = !(right == right);
                    }
                    else
                    {
                        massEqual = false;
                    }

                    if (massEqual)
                    {
                        // The eye flags compare as plain bools; a mismatch in either gives false.
                        if (@this.primaryEyeRaw == obj.primaryEyeRaw)
                        {
                            return @this.secondaryEyeRaw == obj.secondaryEyeRaw;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Orders component items by consumed-at scan, consumed-by assembly id, marriage work id,
        /// marriage exec id and then their work execution lists. Every scalar key goes through the
        /// F# generic comparison rather than the int sign form, so each field's own structural
        /// order applies.
        /// </summary>
        internal static int CompareComponentItems(Melronor.Runtime.SilsAssemblyComponentItem @this, Melronor.Runtime.SilsAssemblyComponentItem obj, Unit unitVar)
        {
            // BackingConsumedAtScan leads, so items consumed at different scans are ordered by
            // that alone.
            int consumedAtOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.BackingConsumedAtScan, obj.BackingConsumedAtScan);
            if (consumedAtOrder < 0)
            {
                return consumedAtOrder;
            }

            if (consumedAtOrder > 0)
            {
                return consumedAtOrder;
            }

            int consumedByOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.BackingConsumedByAssemblyId, obj.BackingConsumedByAssemblyId);
            if (consumedByOrder < 0)
            {
                return consumedByOrder;
            }

            if (consumedByOrder > 0)
            {
                return consumedByOrder;
            }

            int marriageWorkOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.BackingMarriageWorkId, obj.BackingMarriageWorkId);
            if (marriageWorkOrder < 0)
            {
                return marriageWorkOrder;
            }

            if (marriageWorkOrder > 0)
            {
                return marriageWorkOrder;
            }

            int marriageExecOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.BackingMarriageExecId, obj.BackingMarriageExecId);
            if (marriageExecOrder < 0)
            {
                return marriageExecOrder;
            }

            if (marriageExecOrder > 0)
            {
                return marriageExecOrder;
            }

            // The execution lists are compared pairwise with the generic comparer. A shorter list
            // that matches the start of the longer one comes first.
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            FSharpList<Melronor.Runtime.SilsAssemblyWorkExecution> leftExecutions = @this.BackingWorkExecutions;
            FSharpList<Melronor.Runtime.SilsAssemblyWorkExecution> rightExecutions = obj.BackingWorkExecutions;
            return leftExecutions.CompareTo(rightExecutions, genericComparer);
        }

        /// <summary>
        /// Compares handoff eye-seen scan, ready-for-marriage scan, handoff exec id and released
        /// scan, then finishes with CompareComponentItems. A positive n returns at once.
        /// </summary>
        internal static int CompareComponentItemsWithPrefix(Melronor.Runtime.SilsAssemblyComponentItem @this, Melronor.Runtime.SilsAssemblyComponentItem obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            // The handoff eye-seen scan leads this ordering, before any consumption fields are
            // read.
            int eyeSeenOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.BackingHandoffEyeSeenAtScan, obj.BackingHandoffEyeSeenAtScan);
            if (eyeSeenOrder < 0)
            {
                return eyeSeenOrder;
            }

            if (eyeSeenOrder > 0)
            {
                return eyeSeenOrder;
            }

            int readyOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.BackingReadyForMarriageAtScan, obj.BackingReadyForMarriageAtScan);
            if (readyOrder < 0)
            {
                return readyOrder;
            }

            if (readyOrder > 0)
            {
                return readyOrder;
            }

            int handoffExecOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.BackingHandoffExecId, obj.BackingHandoffExecId);
            if (handoffExecOrder < 0)
            {
                return handoffExecOrder;
            }

            if (handoffExecOrder > 0)
            {
                return handoffExecOrder;
            }

            int releasedOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.BackingReleasedAtScan, obj.BackingReleasedAtScan);
            if (releasedOrder < 0)
            {
                return releasedOrder;
            }

            if (releasedOrder > 0)
            {
                return releasedOrder;
            }

            // The tail is called without n, so its result is final.
            return CompareComponentItems(@this, obj, null);
        }

        /// <summary>
        /// Same keys as CompareComponentItems, with comp used for every scalar field and for the
        /// execution lists.
        /// </summary>
        internal static int CompareComponentItemsWithComparer(IComparer comp, Melronor.Runtime.SilsAssemblyComponentItem @this, Melronor.Runtime.SilsAssemblyComponentItem objTemp, Unit unitVar)
        {
            int consumedAtOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.BackingConsumedAtScan, objTemp.BackingConsumedAtScan);
            if (consumedAtOrder < 0)
            {
                return consumedAtOrder;
            }

            if (consumedAtOrder > 0)
            {
                return consumedAtOrder;
            }

            int consumedByOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.BackingConsumedByAssemblyId, objTemp.BackingConsumedByAssemblyId);
            if (consumedByOrder < 0)
            {
                return consumedByOrder;
            }

            if (consumedByOrder > 0)
            {
                return consumedByOrder;
            }

            int marriageWorkOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.BackingMarriageWorkId, objTemp.BackingMarriageWorkId);
            if (marriageWorkOrder < 0)
            {
                return marriageWorkOrder;
            }

            if (marriageWorkOrder > 0)
            {
                return marriageWorkOrder;
            }

            int marriageExecOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.BackingMarriageExecId, objTemp.BackingMarriageExecId);
            if (marriageExecOrder < 0)
            {
                return marriageExecOrder;
            }

            if (marriageExecOrder > 0)
            {
                return marriageExecOrder;
            }

            FSharpList<Melronor.Runtime.SilsAssemblyWorkExecution> leftExecutions = @this.BackingWorkExecutions;
            FSharpList<Melronor.Runtime.SilsAssemblyWorkExecution> rightExecutions = objTemp.BackingWorkExecutions;
            return leftExecutions.CompareTo(rightExecutions, comp);
        }

        /// <summary>
        /// Comparer-passing counterpart of CompareComponentItemsWithPrefix; the four handoff and
        /// release fields go through comp, then CompareComponentItemsWithComparer finishes.
        /// </summary>
        internal static int CompareComponentItemsWithComparerPrefix(IComparer comp, Melronor.Runtime.SilsAssemblyComponentItem @this, Melronor.Runtime.SilsAssemblyComponentItem objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int eyeSeenOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.BackingHandoffEyeSeenAtScan, objTemp.BackingHandoffEyeSeenAtScan);
            if (eyeSeenOrder < 0)
            {
                return eyeSeenOrder;
            }

            if (eyeSeenOrder > 0)
            {
                return eyeSeenOrder;
            }

            int readyOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.BackingReadyForMarriageAtScan, objTemp.BackingReadyForMarriageAtScan);
            if (readyOrder < 0)
            {
                return readyOrder;
            }

            if (readyOrder > 0)
            {
                return readyOrder;
            }

            int handoffExecOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.BackingHandoffExecId, objTemp.BackingHandoffExecId);
            if (handoffExecOrder < 0)
            {
                return handoffExecOrder;
            }

            if (handoffExecOrder > 0)
            {
                return handoffExecOrder;
            }

            int releasedOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.BackingReleasedAtScan, objTemp.BackingReleasedAtScan);
            if (releasedOrder < 0)
            {
                return releasedOrder;
            }

            if (releasedOrder > 0)
            {
                return releasedOrder;
            }

            return CompareComponentItemsWithComparer(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Checks ready-for-marriage scan, handoff exec id, released scan, consumed-at scan,
        /// consumed-by id, marriage work id, marriage exec id and finally the work execution lists,
        /// all through comp. BackingEntryExecId and BackingHandoffEyeSeenAtScan are checked only by
        /// ComponentItemsEqual.
        /// </summary>
        internal static bool ComponentItemsEqualWithComparer(Melronor.Runtime.SilsAssemblyComponentItem @this, Melronor.Runtime.SilsAssemblyComponentItem obj, IEqualityComparer comp, Unit unitVar)
        {
            // GenericEqualityWithComparerIntrinsic passes structured values to comp and compares
            // primitives directly.
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.BackingReadyForMarriageAtScan, obj.BackingReadyForMarriageAtScan))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.BackingHandoffExecId, obj.BackingHandoffExecId))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.BackingReleasedAtScan, obj.BackingReleasedAtScan))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.BackingConsumedAtScan, obj.BackingConsumedAtScan))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.BackingConsumedByAssemblyId, obj.BackingConsumedByAssemblyId))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.BackingMarriageWorkId, obj.BackingMarriageWorkId))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.BackingMarriageExecId, obj.BackingMarriageExecId))
                                    {
                                        FSharpList<Melronor.Runtime.SilsAssemblyWorkExecution> leftExecutions = @this.BackingWorkExecutions;
                                        FSharpList<Melronor.Runtime.SilsAssemblyWorkExecution> rightExecutions = obj.BackingWorkExecutions;
                                        // FSharpList.Equals(other, comp) needs equal lengths and
                                        // each pair of elements equal under comp.
                                        return leftExecutions.Equals(rightExecutions, comp);
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// ER equality over ten fields, starting with BackingEntryExecId and
        /// BackingHandoffEyeSeenAtScan and then the same eight fields as the comparer version.
        /// GenericEqualityERIntrinsic treats NaN as equal to NaN and compares lists, options and
        /// records structurally.
        /// </summary>
        internal static bool ComponentItemsEqual(Melronor.Runtime.SilsAssemblyComponentItem @this, Melronor.Runtime.SilsAssemblyComponentItem obj, Unit unitVar)
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.BackingEntryExecId, obj.BackingEntryExecId))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.BackingHandoffEyeSeenAtScan, obj.BackingHandoffEyeSeenAtScan))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.BackingReadyForMarriageAtScan, obj.BackingReadyForMarriageAtScan))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.BackingHandoffExecId, obj.BackingHandoffExecId))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.BackingReleasedAtScan, obj.BackingReleasedAtScan))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.BackingConsumedAtScan, obj.BackingConsumedAtScan))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.BackingConsumedByAssemblyId, obj.BackingConsumedByAssemblyId))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.BackingMarriageWorkId, obj.BackingMarriageWorkId))
                                        {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.BackingMarriageExecId, obj.BackingMarriageExecId))
                                            {
                                                // The work execution lists are compared last, so
                                                // their element-by-element check runs only when all
                                                // nine scalar fields already match.
                                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.BackingWorkExecutions, obj.BackingWorkExecutions);
                                            }

                                            return false;
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Orders items by QualifiedAtScan, TerminalExecId, ExitedAtScan, the ConveyorHistory hop
        /// lists and the WorkExecutions lists. The locals releasedOrder, releaseExecOrder and
        /// retiredOrder hold the orders of those first three fields respectively.
        /// </summary>
        internal static int CompareItems(Melronor.Runtime.SilsAssemblyItem @this, Melronor.Runtime.SilsAssemblyItem obj, Unit unitVar)
        {
            int releasedOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.QualifiedAtScan, obj.QualifiedAtScan);
            if (releasedOrder < 0)
            {
                return releasedOrder;
            }

            if (releasedOrder > 0)
            {
                return releasedOrder;
            }

            int releaseExecOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.TerminalExecId, obj.TerminalExecId);
            if (releaseExecOrder < 0)
            {
                return releaseExecOrder;
            }

            if (releaseExecOrder > 0)
            {
                return releaseExecOrder;
            }

            int retiredOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.ExitedAtScan, obj.ExitedAtScan);
            if (retiredOrder < 0)
            {
                return retiredOrder;
            }

            if (retiredOrder > 0)
            {
                return retiredOrder;
            }

            // One comparer instance serves both list comparisons below.
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            FSharpList<Melronor.Runtime.SilsAssemblyConveyorHop> leftHops = @this.ConveyorHistory;
            FSharpList<Melronor.Runtime.SilsAssemblyConveyorHop> rightHops = obj.ConveyorHistory;
            // The hop lists decide before the execution lists. An item whose hops match the
            // other's first hops, but with fewer of them, orders first.
            int hopsOrder = leftHops.CompareTo(rightHops, genericComparer);
            if (hopsOrder < 0)
            {
                return hopsOrder;
            }

            if (hopsOrder > 0)
            {
                return hopsOrder;
            }

            FSharpList<Melronor.Runtime.SilsAssemblyWorkExecution> leftExecutions = @this.WorkExecutions;
            FSharpList<Melronor.Runtime.SilsAssemblyWorkExecution> rightExecutions = obj.WorkExecutions;
            return leftExecutions.CompareTo(rightExecutions, genericComparer);
        }

        /// <summary>
        /// Compares MarriageEyeSeenAtScan, Genealogy, ExitEyeSeenAtScan and ReleasedAtScan, then
        /// falls through to CompareItems. The locals startedOrder, marriedOrder and completedOrder
        /// hold the first, third and fourth of these. A positive n returns at once.
        /// </summary>
        internal static int CompareItemsWithPrefix(Melronor.Runtime.SilsAssemblyItem @this, Melronor.Runtime.SilsAssemblyItem obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int startedOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.MarriageEyeSeenAtScan, obj.MarriageEyeSeenAtScan);
            if (startedOrder < 0)
            {
                return startedOrder;
            }

            if (startedOrder > 0)
            {
                return startedOrder;
            }

            // Genealogy is an F# option: None orders before Some, and two Some values are ordered
            // by the genealogies they hold.
            int genealogyOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<Melronor.Runtime.SilsAssemblyGenealogy>>(LanguagePrimitives.GenericComparer, @this.Genealogy, obj.Genealogy);
            if (genealogyOrder < 0)
            {
                return genealogyOrder;
            }

            if (genealogyOrder > 0)
            {
                return genealogyOrder;
            }

            int marriedOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.ExitEyeSeenAtScan, obj.ExitEyeSeenAtScan);
            if (marriedOrder < 0)
            {
                return marriedOrder;
            }

            if (marriedOrder > 0)
            {
                return marriedOrder;
            }

            int completedOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.ReleasedAtScan, obj.ReleasedAtScan);
            if (completedOrder < 0)
            {
                return completedOrder;
            }

            if (completedOrder > 0)
            {
                return completedOrder;
            }

            // CompareItems is called without n, so its result, including 0, is final.
            return CompareItems(@this, obj, null);
        }

        /// <summary>
        /// Same keys as CompareItems; comp replaces the generic comparer for the scalar fields and
        /// both lists.
        /// </summary>
        internal static int CompareItemsWithComparer(IComparer comp, Melronor.Runtime.SilsAssemblyItem @this, Melronor.Runtime.SilsAssemblyItem objTemp, Unit unitVar)
        {
            int releasedOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.QualifiedAtScan, objTemp.QualifiedAtScan);
            if (releasedOrder < 0)
            {
                return releasedOrder;
            }

            if (releasedOrder > 0)
            {
                return releasedOrder;
            }

            int releaseExecOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.TerminalExecId, objTemp.TerminalExecId);
            if (releaseExecOrder < 0)
            {
                return releaseExecOrder;
            }

            if (releaseExecOrder > 0)
            {
                return releaseExecOrder;
            }

            int retiredOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ExitedAtScan, objTemp.ExitedAtScan);
            if (retiredOrder < 0)
            {
                return retiredOrder;
            }

            if (retiredOrder > 0)
            {
                return retiredOrder;
            }

            FSharpList<Melronor.Runtime.SilsAssemblyConveyorHop> leftHops = @this.ConveyorHistory;
            FSharpList<Melronor.Runtime.SilsAssemblyConveyorHop> rightHops = objTemp.ConveyorHistory;
            int hopsOrder = leftHops.CompareTo(rightHops, comp);
            if (hopsOrder < 0)
            {
                return hopsOrder;
            }

            if (hopsOrder > 0)
            {
                return hopsOrder;
            }

            FSharpList<Melronor.Runtime.SilsAssemblyWorkExecution> leftExecutions = @this.WorkExecutions;
            FSharpList<Melronor.Runtime.SilsAssemblyWorkExecution> rightExecutions = objTemp.WorkExecutions;
            return leftExecutions.CompareTo(rightExecutions, comp);
        }

        /// <summary>
        /// Comparer-passing counterpart of CompareItemsWithPrefix, ending in
        /// CompareItemsWithComparer with the same comp.
        /// </summary>
        internal static int CompareItemsWithComparerPrefix(IComparer comp, Melronor.Runtime.SilsAssemblyItem @this, Melronor.Runtime.SilsAssemblyItem objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int startedOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.MarriageEyeSeenAtScan, objTemp.MarriageEyeSeenAtScan);
            if (startedOrder < 0)
            {
                return startedOrder;
            }

            if (startedOrder > 0)
            {
                return startedOrder;
            }

            // The option comparison goes through comp here, so comp also orders the genealogies
            // inside two Some values.
            int genealogyOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.Genealogy, objTemp.Genealogy);
            if (genealogyOrder < 0)
            {
                return genealogyOrder;
            }

            if (genealogyOrder > 0)
            {
                return genealogyOrder;
            }

            int marriedOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ExitEyeSeenAtScan, objTemp.ExitEyeSeenAtScan);
            if (marriedOrder < 0)
            {
                return marriedOrder;
            }

            if (marriedOrder > 0)
            {
                return marriedOrder;
            }

            int completedOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ReleasedAtScan, objTemp.ReleasedAtScan);
            if (completedOrder < 0)
            {
                return completedOrder;
            }

            if (completedOrder > 0)
            {
                return completedOrder;
            }

            return CompareItemsWithComparer(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Checks Genealogy, ExitEyeSeenAtScan, ReleasedAtScan, QualifiedAtScan, TerminalExecId,
        /// ExitedAtScan, the hop lists and the work execution lists through comp.
        /// CarrierAdmittedAtScan and MarriageEyeSeenAtScan are checked only by ItemsEqual.
        /// </summary>
        internal static bool ItemsEqualWithComparer(Melronor.Runtime.SilsAssemblyItem @this, Melronor.Runtime.SilsAssemblyItem obj, IEqualityComparer comp, Unit unitVar)
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.Genealogy, obj.Genealogy))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.ExitEyeSeenAtScan, obj.ExitEyeSeenAtScan))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.ReleasedAtScan, obj.ReleasedAtScan))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.QualifiedAtScan, obj.QualifiedAtScan))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.TerminalExecId, obj.TerminalExecId))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.ExitedAtScan, obj.ExitedAtScan))
                                {
                                    FSharpList<Melronor.Runtime.SilsAssemblyConveyorHop> leftHops = @this.ConveyorHistory;
                                    FSharpList<Melronor.Runtime.SilsAssemblyConveyorHop> rightHops = obj.ConveyorHistory;
                                    // The hop lists are compared before the execution lists, so
                                    // the execution lists are only walked when the hops match.
                                    if (leftHops.Equals(rightHops, comp))
                                    {
                                        FSharpList<Melronor.Runtime.SilsAssemblyWorkExecution> leftExecutions = @this.WorkExecutions;
                                        FSharpList<Melronor.Runtime.SilsAssemblyWorkExecution> rightExecutions = obj.WorkExecutions;
                                        return leftExecutions.Equals(rightExecutions, comp);
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// ER equality over ten fields, beginning with CarrierAdmittedAtScan and
        /// MarriageEyeSeenAtScan; any mismatch returns false at once.
        /// </summary>
        internal static bool ItemsEqual(Melronor.Runtime.SilsAssemblyItem @this, Melronor.Runtime.SilsAssemblyItem obj, Unit unitVar)
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.CarrierAdmittedAtScan, obj.CarrierAdmittedAtScan))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.MarriageEyeSeenAtScan, obj.MarriageEyeSeenAtScan))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<Melronor.Runtime.SilsAssemblyGenealogy>>(@this.Genealogy, obj.Genealogy))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.ExitEyeSeenAtScan, obj.ExitEyeSeenAtScan))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.ReleasedAtScan, obj.ReleasedAtScan))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.QualifiedAtScan, obj.QualifiedAtScan))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.TerminalExecId, obj.TerminalExecId))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.ExitedAtScan, obj.ExitedAtScan))
                                        {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.ConveyorHistory, obj.ConveyorHistory))
                                            {
                                                // The execution lists are the last test, and their
                                                // ER equality decides the result.
                                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.WorkExecutions, obj.WorkExecutions);
                                            }

                                            return false;
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Orders count records by admittedCount, releasedCount, marriedCount and consumedCount,
        /// each as an int with the overflow-free sign form.
        /// </summary>
        internal static int CompareComponentCounts(Melronor.Runtime.SilsAssemblyComponentCounts @this, Melronor.Runtime.SilsAssemblyComponentCounts obj, Unit unitVar)
        {
            int left = @this.admittedCount;
            int right = obj.admittedCount;
            // admittedCount leads: 10 admitted against 12 gives -1, and the released, married and
            // consumed counts are not read.
            int admittedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (admittedOrder < 0)
            {
                return admittedOrder;
            }

            if (admittedOrder > 0)
            {
                return admittedOrder;
            }

            left = @this.releasedCount;
            right = obj.releasedCount;
            int releasedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (releasedOrder < 0)
            {
                return releasedOrder;
            }

            if (releasedOrder > 0)
            {
                return releasedOrder;
            }

            left = @this.marriedCount;
            right = obj.marriedCount;
            int marriedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (marriedOrder < 0)
            {
                return marriedOrder;
            }

            if (marriedOrder > 0)
            {
                return marriedOrder;
            }

            left = @this.consumedCount;
            right = obj.consumedCount;
            // consumedCount's sign is the final result, 0 when all four counts match.
            return ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        }

        /// <summary>
        /// Takes no comparer and orders exactly like CompareComponentCounts, since every field is
        /// an int compared directly.
        /// </summary>
        internal static int CompareComponentCountsWithComparer(Melronor.Runtime.SilsAssemblyComponentCounts @this, Melronor.Runtime.SilsAssemblyComponentCounts objTemp, Unit unitVar)
        {
            int left = @this.admittedCount;
            int right = objTemp.admittedCount;
            int admittedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (admittedOrder < 0)
            {
                return admittedOrder;
            }

            if (admittedOrder > 0)
            {
                return admittedOrder;
            }

            left = @this.releasedCount;
            right = objTemp.releasedCount;
            int releasedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (releasedOrder < 0)
            {
                return releasedOrder;
            }

            if (releasedOrder > 0)
            {
                return releasedOrder;
            }

            left = @this.marriedCount;
            right = objTemp.marriedCount;
            int marriedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (marriedOrder < 0)
            {
                return marriedOrder;
            }

            if (marriedOrder > 0)
            {
                return marriedOrder;
            }

            left = @this.consumedCount;
            right = objTemp.consumedCount;
            return ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        }

        /// <summary>
        /// Orders product counts by startedCount, marriedCount, completedCount and retiredCount.
        /// </summary>
        internal static int CompareProductCounts(Melronor.Runtime.SilsAssemblyProductCounts @this, Melronor.Runtime.SilsAssemblyProductCounts obj, Unit unitVar)
        {
            int left = @this.startedCount;
            int right = obj.startedCount;
            int startedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (startedOrder < 0)
            {
                return startedOrder;
            }

            if (startedOrder > 0)
            {
                return startedOrder;
            }

            left = @this.marriedCount;
            right = obj.marriedCount;
            int marriedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (marriedOrder < 0)
            {
                return marriedOrder;
            }

            if (marriedOrder > 0)
            {
                return marriedOrder;
            }

            left = @this.completedCount;
            right = obj.completedCount;
            int completedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (completedOrder < 0)
            {
                return completedOrder;
            }

            if (completedOrder > 0)
            {
                return completedOrder;
            }

            left = @this.retiredCount;
            right = obj.retiredCount;
            return ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        }

        /// <summary>
        /// Takes no comparer and gives the same result as CompareProductCounts for any pair.
        /// </summary>
        internal static int CompareProductCountsWithComparer(Melronor.Runtime.SilsAssemblyProductCounts @this, Melronor.Runtime.SilsAssemblyProductCounts objTemp, Unit unitVar)
        {
            int left = @this.startedCount;
            int right = objTemp.startedCount;
            int startedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (startedOrder < 0)
            {
                return startedOrder;
            }

            if (startedOrder > 0)
            {
                return startedOrder;
            }

            left = @this.marriedCount;
            right = objTemp.marriedCount;
            int marriedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (marriedOrder < 0)
            {
                return marriedOrder;
            }

            if (marriedOrder > 0)
            {
                return marriedOrder;
            }

            left = @this.completedCount;
            right = objTemp.completedCount;
            int completedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (completedOrder < 0)
            {
                return completedOrder;
            }

            if (completedOrder > 0)
            {
                return completedOrder;
            }

            left = @this.retiredCount;
            right = objTemp.retiredCount;
            return ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        }

        /// <summary>
        /// Orders per-type counts by consumedCount, completedCount, retiredCount and the balanced
        /// flag, with false first. It is the tail of CompareTypeCountsByName.
        /// </summary>
        internal static int CompareTypeCounts(Melronor.Runtime.SilsAssemblyTypeCounts @this, Melronor.Runtime.SilsAssemblyTypeCounts obj, Unit unitVar)
        {
            int left = @this.consumedCount;
            int right = obj.consumedCount;
            int consumedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (consumedOrder < 0)
            {
                return consumedOrder;
            }

            if (consumedOrder > 0)
            {
                return consumedOrder;
            }

            left = @this.completedCount;
            right = obj.completedCount;
            int completedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (completedOrder < 0)
            {
                return completedOrder;
            }

            if (completedOrder > 0)
            {
                return completedOrder;
            }

            left = @this.retiredCount;
            right = obj.retiredCount;
            int retiredOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (retiredOrder < 0)
            {
                return retiredOrder;
            }

            if (retiredOrder > 0)
            {
                return retiredOrder;
            }

            bool leftBalanced = @this.balanced;
            bool rightBalanced = obj.balanced;
            // A balanced record orders after an unbalanced one when every count ties.
            return (leftBalanced ? 1 : 0) - (rightBalanced ? 1 : 0);
        }

        /// <summary>
        /// Full ordering of per-type counts: componentType ordinally, then plannedCount,
        /// admittedCount and marriedCount, then CompareTypeCounts for the rest. productType is not
        /// a key here, though TypeCountsEqual and GetTypeCountsHash include it.
        /// </summary>
        internal static int CompareTypeCountsByName(Melronor.Runtime.SilsAssemblyTypeCounts @this, Melronor.Runtime.SilsAssemblyTypeCounts obj, Unit unitVar)
        {
            // componentType leads, so records are grouped by component type before any count is
            // read.
            int typeOrder = string.CompareOrdinal(@this.componentType, obj.componentType);
            if (typeOrder < 0)
            {
                return typeOrder;
            }

            if (typeOrder > 0)
            {
                return typeOrder;
            }

            int left = @this.plannedCount;
            int right = obj.plannedCount;
            int plannedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (plannedOrder < 0)
            {
                return plannedOrder;
            }

            if (plannedOrder > 0)
            {
                return plannedOrder;
            }

            left = @this.admittedCount;
            right = obj.admittedCount;
            int admittedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (admittedOrder < 0)
            {
                return admittedOrder;
            }

            if (admittedOrder > 0)
            {
                return admittedOrder;
            }

            left = @this.marriedCount;
            right = obj.marriedCount;
            int marriedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (marriedOrder < 0)
            {
                return marriedOrder;
            }

            if (marriedOrder > 0)
            {
                return marriedOrder;
            }

            // The tail takes no n, so its result is final.
            return CompareTypeCounts(@this, obj, null);
        }

        /// <summary>
        /// Tail used by CompareTypeCountsByNameSuffix. A positive n is returned; otherwise
        /// consumedCount, completedCount, retiredCount and balanced decide, matching
        /// CompareTypeCounts.
        /// </summary>
        internal static int CompareTypeCountsSuffix(Melronor.Runtime.SilsAssemblyTypeCounts @this, Melronor.Runtime.SilsAssemblyTypeCounts objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int left = @this.consumedCount;
            int right = objTemp.consumedCount;
            int consumedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (consumedOrder < 0)
            {
                return consumedOrder;
            }

            if (consumedOrder > 0)
            {
                return consumedOrder;
            }

            left = @this.completedCount;
            right = objTemp.completedCount;
            int completedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (completedOrder < 0)
            {
                return completedOrder;
            }

            if (completedOrder > 0)
            {
                return completedOrder;
            }

            left = @this.retiredCount;
            right = objTemp.retiredCount;
            int retiredOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (retiredOrder < 0)
            {
                return retiredOrder;
            }

            if (retiredOrder > 0)
            {
                return retiredOrder;
            }

            bool leftBalanced = @this.balanced;
            bool rightBalanced = objTemp.balanced;
            return (leftBalanced ? 1 : 0) - (rightBalanced ? 1 : 0);
        }

        /// <summary>
        /// Same keys and order as CompareTypeCountsByName, but it passes the married order on as n
        /// instead of testing its positive case here.
        /// </summary>
        internal static int CompareTypeCountsByNameSuffix(Melronor.Runtime.SilsAssemblyTypeCounts @this, Melronor.Runtime.SilsAssemblyTypeCounts objTemp, Unit unitVar)
        {
            int typeOrder = string.CompareOrdinal(@this.componentType, objTemp.componentType);
            if (typeOrder < 0)
            {
                return typeOrder;
            }

            if (typeOrder > 0)
            {
                return typeOrder;
            }

            int left = @this.plannedCount;
            int right = objTemp.plannedCount;
            int plannedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (plannedOrder < 0)
            {
                return plannedOrder;
            }

            if (plannedOrder > 0)
            {
                return plannedOrder;
            }

            left = @this.admittedCount;
            right = objTemp.admittedCount;
            int admittedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (admittedOrder < 0)
            {
                return admittedOrder;
            }

            if (admittedOrder > 0)
            {
                return admittedOrder;
            }

            left = @this.marriedCount;
            right = objTemp.marriedCount;
            int marriedOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (marriedOrder < 0)
            {
                // Only a negative married order returns here. 0 or 1 goes to
                // CompareTypeCountsSuffix, which returns 1 at once: for married counts 5 and 3,
                // the order is 1 and the remaining counts are never read.
                return marriedOrder;
            }

            return CompareTypeCountsSuffix(@this, objTemp, marriedOrder, null);
        }

        /// <summary>
        /// Mixes the balanced flag, then the retired, completed, consumed, married, admitted and
        /// planned counts, then componentType and productType. Starting from 0, a balanced record's
        /// first step gives C + 1.
        /// </summary>
        internal static int GetTypeCountsHash(Melronor.Runtime.SilsAssemblyTypeCounts @this, Unit unitVar)
        {
            int hash = 0;
            hash = -1640531527 + ((@this.balanced ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.retiredCount + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.completedCount + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.consumedCount + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.marriedCount + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.admittedCount + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.plannedCount + ((hash << 6) + (hash >> 2)));
            string text = @this.componentType;
            int textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            text = @this.productType;
            textHash = ((text != null) ? text.GetHashCode() : 0);
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Equality over all nine fields, strings by ordinal string.Equals and counts by ==. It
        /// covers the same fields GetTypeCountsHash mixes, so equal records hash alike within one
        /// process.
        /// </summary>
        internal static bool TypeCountsEqual(Melronor.Runtime.SilsAssemblyTypeCounts @this, Melronor.Runtime.SilsAssemblyTypeCounts obj, Unit unitVar)
        {
            if (string.Equals(@this.productType, obj.productType))
            {
                if (string.Equals(@this.componentType, obj.componentType))
                {
                    if (@this.plannedCount == obj.plannedCount)
                    {
                        if (@this.admittedCount == obj.admittedCount)
                        {
                            if (@this.marriedCount == obj.marriedCount)
                            {
                                if (@this.consumedCount == obj.consumedCount)
                                {
                                    if (@this.completedCount == obj.completedCount)
                                    {
                                        if (@this.retiredCount == obj.retiredCount)
                                        {
                                            return @this.balanced == obj.balanced;
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        internal static bool TypeCountsEqualNullable(Melronor.Runtime.SilsAssemblyTypeCounts @this, Melronor.Runtime.SilsAssemblyTypeCounts obj, Unit unitVar)
        {
            // The cast to object makes this a plain reference test for null, not a call to any ==
            // operator the record type might define.
            if ((object)obj != null)
            {
                if (string.Equals(@this.productType, obj.productType))
                {
                    if (string.Equals(@this.componentType, obj.componentType))
                    {
                        if (@this.plannedCount == obj.plannedCount)
                        {
                            if (@this.admittedCount == obj.admittedCount)
                            {
                                if (@this.marriedCount == obj.marriedCount)
                                {
                                    if (@this.consumedCount == obj.consumedCount)
                                    {
                                        if (@this.completedCount == obj.completedCount)
                                        {
                                            if (@this.retiredCount == obj.retiredCount)
                                            {
                                                return @this.balanced == obj.balanced;
                                            }

                                            return false;
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Orders summaries by their byProductType lists, then by the plannedBalanced,
        /// admittedBalanced, marriageBalanced and orderPreserved flags, each with false before
        /// true.
        /// </summary>
        internal static int CompareSummaries(Melronor.Runtime.SilsAssemblySummary @this, Melronor.Runtime.SilsAssemblySummary obj, Unit unitVar)
        {
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            FSharpList<Melronor.Runtime.SilsAssemblyTypeCounts> leftByType = @this.byProductType;
            FSharpList<Melronor.Runtime.SilsAssemblyTypeCounts> rightByType = obj.byProductType;
            // The per-type lists decide first, so two summaries that differ anywhere in their type
            // counts never reach the flag comparisons.
            int byTypeOrder = leftByType.CompareTo(rightByType, genericComparer);
            if (byTypeOrder < 0)
            {
                return byTypeOrder;
            }

            if (byTypeOrder > 0)
            {
                return byTypeOrder;
            }

            // plannedBalanced true against false gives 1 - 0 = 1, placing the balanced summary
            // second.
            bool left = @this.plannedBalanced;
            bool right = obj.plannedBalanced;
            int plannedOrder = (left ? 1 : 0) - (right ? 1 : 0);
            if (plannedOrder < 0)
            {
                return plannedOrder;
            }

            if (plannedOrder > 0)
            {
                return plannedOrder;
            }

            left = @this.admittedBalanced;
            right = obj.admittedBalanced;
            int admittedOrder = (left ? 1 : 0) - (right ? 1 : 0);
            if (admittedOrder < 0)
            {
                return admittedOrder;
            }

            if (admittedOrder > 0)
            {
                return admittedOrder;
            }

            left = @this.marriageBalanced;
            right = obj.marriageBalanced;
            int marriageOrder = (left ? 1 : 0) - (right ? 1 : 0);
            if (marriageOrder < 0)
            {
                return marriageOrder;
            }

            if (marriageOrder > 0)
            {
                return marriageOrder;
            }

            left = @this.orderPreserved;
            right = obj.orderPreserved;
            // orderPreserved's difference is returned even when 0, meaning the summaries tie on
            // every key.
            return (left ? 1 : 0) - (right ? 1 : 0);
        }

        /// <summary>
        /// Same keys as CompareSummaries, with comp used for the per-type lists; the flags are
        /// compared directly.
        /// </summary>
        internal static int CompareSummariesWithComparer(IComparer comp, Melronor.Runtime.SilsAssemblySummary @this, Melronor.Runtime.SilsAssemblySummary objTemp, Unit unitVar)
        {
            FSharpList<Melronor.Runtime.SilsAssemblyTypeCounts> leftByType = @this.byProductType;
            FSharpList<Melronor.Runtime.SilsAssemblyTypeCounts> rightByType = objTemp.byProductType;
            int byTypeOrder = leftByType.CompareTo(rightByType, comp);
            if (byTypeOrder < 0)
            {
                return byTypeOrder;
            }

            if (byTypeOrder > 0)
            {
                return byTypeOrder;
            }

            bool left = @this.plannedBalanced;
            bool right = objTemp.plannedBalanced;
            int plannedOrder = (left ? 1 : 0) - (right ? 1 : 0);
            if (plannedOrder < 0)
            {
                return plannedOrder;
            }

            if (plannedOrder > 0)
            {
                return plannedOrder;
            }

            left = @this.admittedBalanced;
            right = objTemp.admittedBalanced;
            int admittedOrder = (left ? 1 : 0) - (right ? 1 : 0);
            if (admittedOrder < 0)
            {
                return admittedOrder;
            }

            if (admittedOrder > 0)
            {
                return admittedOrder;
            }

            left = @this.marriageBalanced;
            right = objTemp.marriageBalanced;
            int marriageOrder = (left ? 1 : 0) - (right ? 1 : 0);
            if (marriageOrder < 0)
            {
                return marriageOrder;
            }

            if (marriageOrder > 0)
            {
                return marriageOrder;
            }

            left = @this.orderPreserved;
            right = objTemp.orderPreserved;
            return (left ? 1 : 0) - (right ? 1 : 0);
        }

        /// <summary>
        /// Orders states by lastCommittedScan, lastPhysical, the rejections list, rejectionKeys and
        /// the pendingEvents list. It is also the tail of CompareStatesSuffix, which compares
        /// assemblies, workExecOwners, nextAdmissionOrder and lastObservedScan first. components is
        /// a key in neither method.
        /// </summary>
        internal static int CompareStates(Melronor.Runtime.SilsAssemblyState @this, Melronor.Runtime.SilsAssemblyState obj, Unit unitVar)
        {
            // lastCommittedScan leads: a state committed at scan 40 orders before one committed at
            // scan 41, whatever else they hold.
            long leftScan = @this.lastCommittedScan;
            long rightScan = obj.lastCommittedScan;
            int committedOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (committedOrder < 0)
            {
                return committedOrder;
            }

            if (committedOrder > 0)
            {
                return committedOrder;
            }

            // lastPhysical goes through the F# generic comparison, so the structural order of its
            // type applies.
            int physicalOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.lastPhysical, obj.lastPhysical);
            if (physicalOrder < 0)
            {
                return physicalOrder;
            }

            if (physicalOrder > 0)
            {
                return physicalOrder;
            }

            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            FSharpList<Melronor.Runtime.SilsAssemblyRejection> leftRejections = @this.rejections;
            FSharpList<Melronor.Runtime.SilsAssemblyRejection> rightRejections = obj.rejections;
            int rejectionsOrder = leftRejections.CompareTo(rightRejections, genericComparer);
            if (rejectionsOrder < 0)
            {
                return rejectionsOrder;
            }

            if (rejectionsOrder > 0)
            {
                return rejectionsOrder;
            }

            // rejectionKeys is compared generically, after the rejections list has tied.
            int rejectionKeysOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.rejectionKeys, obj.rejectionKeys);
            if (rejectionKeysOrder < 0)
            {
                return rejectionKeysOrder;
            }

            if (rejectionKeysOrder > 0)
            {
                return rejectionKeysOrder;
            }

            FSharpList<Melronor.Runtime.SilsAssemblyEvent> leftEvents = @this.pendingEvents;
            FSharpList<Melronor.Runtime.SilsAssemblyEvent> rightEvents = obj.pendingEvents;
            // pendingEvents is the last key, and its list comparison result is returned directly.
            return leftEvents.CompareTo(rightEvents, genericComparer);
        }

        /// <summary>
        /// Compares assemblies, workExecOwners, nextAdmissionOrder and lastObservedScan, then
        /// finishes with CompareStates. It takes no n, so it starts the state ordering itself.
        /// </summary>
        internal static int CompareStatesSuffix(Melronor.Runtime.SilsAssemblyState @this, Melronor.Runtime.SilsAssemblyState obj, Unit unitVar)
        {
            int assembliesOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.assemblies, obj.assemblies);
            if (assembliesOrder < 0)
            {
                return assembliesOrder;
            }

            if (assembliesOrder > 0)
            {
                return assembliesOrder;
            }

            int ownersOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.workExecOwners, obj.workExecOwners);
            if (ownersOrder < 0)
            {
                return ownersOrder;
            }

            if (ownersOrder > 0)
            {
                return ownersOrder;
            }

            // nextAdmissionOrder is an int compared by sign, after the two generic collection
            // fields.
            int left = @this.nextAdmissionOrder;
            int right = obj.nextAdmissionOrder;
            int admissionOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (admissionOrder < 0)
            {
                return admissionOrder;
            }

            if (admissionOrder > 0)
            {
                return admissionOrder;
            }

            long leftScan = @this.lastObservedScan;
            long rightScan = obj.lastObservedScan;
            int observedOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (observedOrder < 0)
            {
                return observedOrder;
            }

            if (observedOrder > 0)
            {
                return observedOrder;
            }

            // CompareStates finishes with the committed scan, physical reading, rejections and
            // events.
            return CompareStates(@this, obj, null);
        }

        /// <summary>
        /// Same keys as CompareStates; comp is used for lastPhysical, both lists and rejectionKeys,
        /// while the committed scan is compared directly.
        /// </summary>
        internal static int CompareStatesWithComparer(IComparer comp, Melronor.Runtime.SilsAssemblyState @this, Melronor.Runtime.SilsAssemblyState objTemp, Unit unitVar)
        {
            long leftScan = @this.lastCommittedScan;
            long rightScan = objTemp.lastCommittedScan;
            int committedOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (committedOrder < 0)
            {
                return committedOrder;
            }

            if (committedOrder > 0)
            {
                return committedOrder;
            }

            int physicalOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.lastPhysical, objTemp.lastPhysical);
            if (physicalOrder < 0)
            {
                return physicalOrder;
            }

            if (physicalOrder > 0)
            {
                return physicalOrder;
            }

            FSharpList<Melronor.Runtime.SilsAssemblyRejection> leftRejections = @this.rejections;
            FSharpList<Melronor.Runtime.SilsAssemblyRejection> rightRejections = objTemp.rejections;
            int rejectionsOrder = leftRejections.CompareTo(rightRejections, comp);
            if (rejectionsOrder < 0)
            {
                return rejectionsOrder;
            }

            if (rejectionsOrder > 0)
            {
                return rejectionsOrder;
            }

            int rejectionKeysOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.rejectionKeys, objTemp.rejectionKeys);
            if (rejectionKeysOrder < 0)
            {
                return rejectionKeysOrder;
            }

            if (rejectionKeysOrder > 0)
            {
                return rejectionKeysOrder;
            }

            FSharpList<Melronor.Runtime.SilsAssemblyEvent> leftEvents = @this.pendingEvents;
            FSharpList<Melronor.Runtime.SilsAssemblyEvent> rightEvents = objTemp.pendingEvents;
            return leftEvents.CompareTo(rightEvents, comp);
        }

        /// <summary>
        /// Comparer-passing counterpart of CompareStatesSuffix, ending in CompareStatesWithComparer
        /// with the same comp.
        /// </summary>
        internal static int CompareStatesWithComparerSuffix(IComparer comp, Melronor.Runtime.SilsAssemblyState @this, Melronor.Runtime.SilsAssemblyState objTemp, Unit unitVar)
        {
            int assembliesOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.assemblies, objTemp.assemblies);
            if (assembliesOrder < 0)
            {
                return assembliesOrder;
            }

            if (assembliesOrder > 0)
            {
                return assembliesOrder;
            }

            int ownersOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.workExecOwners, objTemp.workExecOwners);
            if (ownersOrder < 0)
            {
                return ownersOrder;
            }

            if (ownersOrder > 0)
            {
                return ownersOrder;
            }

            int left = @this.nextAdmissionOrder;
            int right = objTemp.nextAdmissionOrder;
            int admissionOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (admissionOrder < 0)
            {
                return admissionOrder;
            }

            if (admissionOrder > 0)
            {
                return admissionOrder;
            }

            long leftScan = @this.lastObservedScan;
            long rightScan = objTemp.lastObservedScan;
            int observedOrder = ((leftScan > rightScan) ? 1 : 0) - ((leftScan < rightScan) ? 1 : 0);
            if (observedOrder < 0)
            {
                return observedOrder;
            }

            if (observedOrder > 0)
            {
                return observedOrder;
            }

            return CompareStatesWithComparer(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Mixes pendingEvents, rejectionKeys, rejections, lastPhysical, lastCommittedScan,
        /// lastObservedScan, nextAdmissionOrder, workExecOwners, assemblies and components. Every
        /// field except the two scans and the admission counter is hashed through comp.
        /// </summary>
        internal static int GetStateHash(IEqualityComparer comp, Melronor.Runtime.SilsAssemblyState @this, Unit unitVar)
        {
            int hash = 0;
            // pendingEvents is hashed first and structurally through comp, so its contribution is
            // shifted by every later step.
            hash = -1640531527 + (@this.pendingEvents.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.rejectionKeys) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.rejections.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.lastPhysical) + ((hash << 6) + (hash >> 2)));
            long scan = @this.lastCommittedScan;
            // Both scans are folded from 64 to 32 bits by XOR of their halves; lastCommittedScan
            // goes in before lastObservedScan, so swapping their values generally changes the
            // hash.
            hash = -1640531527 + (((int)scan ^ (int)(scan >> 32)) + ((hash << 6) + (hash >> 2)));
            scan = @this.lastObservedScan;
            hash = -1640531527 + (((int)scan ^ (int)(scan >> 32)) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.nextAdmissionOrder + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.workExecOwners) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.assemblies) + ((hash << 6) + (hash >> 2)));
            // components is mixed last, through comp.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.components) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Checks workExecOwners, nextAdmissionOrder, lastObservedScan, lastCommittedScan,
        /// lastPhysical, rejections, rejectionKeys and pendingEvents, the collections through comp.
        /// components and assemblies are checked only by StatesEqual.
        /// </summary>
        internal static bool StatesEqualWithComparer(Melronor.Runtime.SilsAssemblyState @this, Melronor.Runtime.SilsAssemblyState obj, IEqualityComparer comp, Unit unitVar)
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.workExecOwners, obj.workExecOwners))
            {
                if (@this.nextAdmissionOrder == obj.nextAdmissionOrder)
                {
                    if (@this.lastObservedScan == obj.lastObservedScan)
                    {
                        if (@this.lastCommittedScan == obj.lastCommittedScan)
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.lastPhysical, obj.lastPhysical))
                            {
                                // The rejections list is compared with FSharpList.Equals and comp,
                                // so equal lengths and pairwise equal rejections are both needed.
                                FSharpList<Melronor.Runtime.SilsAssemblyRejection> leftRejections = @this.rejections;
                                FSharpList<Melronor.Runtime.SilsAssemblyRejection> rightRejections = obj.rejections;
                                if (leftRejections.Equals(rightRejections, comp))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.rejectionKeys, obj.rejectionKeys))
                                    {
                                        FSharpList<Melronor.Runtime.SilsAssemblyEvent> leftEvents = @this.pendingEvents;
                                        FSharpList<Melronor.Runtime.SilsAssemblyEvent> rightEvents = obj.pendingEvents;
                                        return leftEvents.Equals(rightEvents, comp);
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// ER equality over all ten state fields, beginning with components and assemblies; NaN
        /// inside nested readings counts as equal to NaN.
        /// </summary>
        internal static bool StatesEqual(Melronor.Runtime.SilsAssemblyState @this, Melronor.Runtime.SilsAssemblyState obj, Unit unitVar)
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.components, obj.components))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.assemblies, obj.assemblies))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.workExecOwners, obj.workExecOwners))
                    {
                        if (@this.nextAdmissionOrder == obj.nextAdmissionOrder)
                        {
                            if (@this.lastObservedScan == obj.lastObservedScan)
                            {
                                if (@this.lastCommittedScan == obj.lastCommittedScan)
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.lastPhysical, obj.lastPhysical))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.rejections, obj.rejections))
                                        {
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.rejectionKeys, obj.rejectionKeys))
                                            {
                                                // The pending event lists are the final test,
                                                // reached only when every other field matched.
                                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.pendingEvents, obj.pendingEvents);
                                            }

                                            return false;
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Orders candidates by MarriageWorkKey ordinally, then AssemblyRoot, PriorExec and the
        /// ParentIds lists. A positive n from earlier fields returns at once.
        /// </summary>
        internal static int CompareMarriageCandidates(Melronor.Runtime.SilsAssemblyMarriageCandidate @this, Melronor.Runtime.SilsAssemblyMarriageCandidate obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int workKeyOrder = string.CompareOrdinal(@this.MarriageWorkKey, obj.MarriageWorkKey);
            if (workKeyOrder < 0)
            {
                return workKeyOrder;
            }

            if (workKeyOrder > 0)
            {
                return workKeyOrder;
            }

            // AssemblyRoot is an int compared by sign once the work keys tie.
            int left = @this.AssemblyRoot;
            int right = obj.AssemblyRoot;
            int rootOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (rootOrder < 0)
            {
                return rootOrder;
            }

            if (rootOrder > 0)
            {
                return rootOrder;
            }

            left = @this.PriorExec;
            right = obj.PriorExec;
            int priorExecOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (priorExecOrder < 0)
            {
                return priorExecOrder;
            }

            if (priorExecOrder > 0)
            {
                return priorExecOrder;
            }

            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            FSharpList<string> leftParentIds = @this.ParentIds;
            FSharpList<string> rightParentIds = obj.ParentIds;
            // ParentIds are compared element by element: ["p1"] orders before ["p1"; "p2"], and a
            // difference in an earlier id decides before length does.
            return leftParentIds.CompareTo(rightParentIds, genericComparer);
        }

        /// <summary>
        /// Same keys as CompareMarriageCandidates, with comp used for the ParentIds lists only.
        /// </summary>
        internal static int CompareMarriageCandidatesWithComparer(IComparer comp, Melronor.Runtime.SilsAssemblyMarriageCandidate @this, Melronor.Runtime.SilsAssemblyMarriageCandidate objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int workKeyOrder = string.CompareOrdinal(@this.MarriageWorkKey, objTemp.MarriageWorkKey);
            if (workKeyOrder < 0)
            {
                return workKeyOrder;
            }

            if (workKeyOrder > 0)
            {
                return workKeyOrder;
            }

            int left = @this.AssemblyRoot;
            int right = objTemp.AssemblyRoot;
            int rootOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (rootOrder < 0)
            {
                return rootOrder;
            }

            if (rootOrder > 0)
            {
                return rootOrder;
            }

            left = @this.PriorExec;
            right = objTemp.PriorExec;
            int priorExecOrder = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
            if (priorExecOrder < 0)
            {
                return priorExecOrder;
            }

            if (priorExecOrder > 0)
            {
                return priorExecOrder;
            }

            FSharpList<string> leftParentIds = @this.ParentIds;
            FSharpList<string> rightParentIds = objTemp.ParentIds;
            return leftParentIds.CompareTo(rightParentIds, comp);
        }

        /// <summary>
        /// Orders plans by the componentAdmissions, marriageCandidates and retirements lists, then
        /// requestedStarts and suppressedMarriageWorkIds through the F# generic comparison. Each
        /// list is compared element by element, so the earliest differing admission decides before
        /// any candidate is read.
        /// </summary>
        internal static int CompareB0Plans(Melronor.Runtime.SilsAssemblyB0Plan @this, Melronor.Runtime.SilsAssemblyB0Plan obj, Unit unitVar)
        {
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            FSharpList<Melronor.Runtime.SilsAssemblyComponentAdmission> leftAdmissions = @this.componentAdmissions;
            FSharpList<Melronor.Runtime.SilsAssemblyComponentAdmission> rightAdmissions = obj.componentAdmissions;
            int admissionsOrder = leftAdmissions.CompareTo(rightAdmissions, genericComparer);
            if (admissionsOrder < 0)
            {
                return admissionsOrder;
            }

            if (admissionsOrder > 0)
            {
                return admissionsOrder;
            }

            FSharpList<Melronor.Runtime.SilsAssemblyMarriageCandidate> leftCandidates = @this.marriageCandidates;
            FSharpList<Melronor.Runtime.SilsAssemblyMarriageCandidate> rightCandidates = obj.marriageCandidates;
            int candidatesOrder = leftCandidates.CompareTo(rightCandidates, genericComparer);
            if (candidatesOrder < 0)
            {
                return candidatesOrder;
            }

            if (candidatesOrder > 0)
            {
                return candidatesOrder;
            }

            FSharpList<Melronor.Runtime.SilsAssemblyRetirement> leftRetirements = @this.retirements;
            FSharpList<Melronor.Runtime.SilsAssemblyRetirement> rightRetirements = obj.retirements;
            int retirementsOrder = leftRetirements.CompareTo(rightRetirements, genericComparer);
            if (retirementsOrder < 0)
            {
                return retirementsOrder;
            }

            if (retirementsOrder > 0)
            {
                return retirementsOrder;
            }

            // requestedStarts is compared generically, only after all three lists tie.
            int startsOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.requestedStarts, obj.requestedStarts);
            if (startsOrder < 0)
            {
                return startsOrder;
            }

            if (startsOrder > 0)
            {
                return startsOrder;
            }

            // The last key's result is returned directly, and 0 means the plans tie on all five
            // fields.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.suppressedMarriageWorkIds, obj.suppressedMarriageWorkIds);
        }

        /// <summary>
        /// Same five keys in the same order, with comp passed into every list and generic
        /// comparison; no field here is compared without it.
        /// </summary>
        internal static int CompareB0PlansWithComparer(IComparer comp, Melronor.Runtime.SilsAssemblyB0Plan @this, Melronor.Runtime.SilsAssemblyB0Plan objTemp, Unit unitVar)
        {
            FSharpList<Melronor.Runtime.SilsAssemblyComponentAdmission> leftAdmissions = @this.componentAdmissions;
            FSharpList<Melronor.Runtime.SilsAssemblyComponentAdmission> rightAdmissions = objTemp.componentAdmissions;
            int admissionsOrder = leftAdmissions.CompareTo(rightAdmissions, comp);
            if (admissionsOrder < 0)
            {
                return admissionsOrder;
            }

            if (admissionsOrder > 0)
            {
                return admissionsOrder;
            }

            FSharpList<Melronor.Runtime.SilsAssemblyMarriageCandidate> leftCandidates = @this.marriageCandidates;
            FSharpList<Melronor.Runtime.SilsAssemblyMarriageCandidate> rightCandidates = objTemp.marriageCandidates;
            int candidatesOrder = leftCandidates.CompareTo(rightCandidates, comp);
            if (candidatesOrder < 0)
            {
                return candidatesOrder;
            }

            if (candidatesOrder > 0)
            {
                return candidatesOrder;
            }

            FSharpList<Melronor.Runtime.SilsAssemblyRetirement> leftRetirements = @this.retirements;
            FSharpList<Melronor.Runtime.SilsAssemblyRetirement> rightRetirements = objTemp.retirements;
            int retirementsOrder = leftRetirements.CompareTo(rightRetirements, comp);
            if (retirementsOrder < 0)
            {
                return retirementsOrder;
            }

            if (retirementsOrder > 0)
            {
                return retirementsOrder;
            }

            int startsOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.requestedStarts, objTemp.requestedStarts);
            if (startsOrder < 0)
            {
                return startsOrder;
            }

            if (startsOrder > 0)
            {
                return startsOrder;
            }

            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.suppressedMarriageWorkIds, objTemp.suppressedMarriageWorkIds);
        }
    }
}
