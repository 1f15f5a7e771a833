/*
 * Validates the I/O channel bindings of a control project IR, flattens them into string rows,
 * attaches owning works to each row and sizes I/O modules from the rows. bindingPlan wraps the IR
 * in a minimal document, runs the binding builder and rejects any address that is declared twice
 * with different directions or data types. channels turns the builder's channels into IoChannelRow
 * values, and channelsWithResolvedOwners adds owner work ids gathered from call bindings, address
 * declarations and observe entry works. makeSizing checks its JSON options, then counts bound rows
 * per DI, DO, AI and AO kind into whole modules. The two record classes give ordinal,
 * field-by-field equality, ordering and hashing, and every public method builds its own
 * dictionaries, so calls share no mutable state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Text.Json.Nodes;

namespace Melronor.Export.Abstractions;

using static EngineeringCommon;

public static partial class IoChannelPlan
{
    /// <summary>
    /// fmt formats with the culture this property reads from AddressParsing.VendorRegistry, so
    /// numbers in messages do not follow the thread's current culture.
    /// </summary>
    internal static CultureInfo InvariantCulture => AddressParsing.VendorRegistry.Culture;

    /// <summary>
    /// Writes at most three decimals and drops trailing zeros, so 10.0 prints "10" and 12.34567
    /// prints "12.346".
    /// </summary>
    internal static string fmt(double value) => value.ToString("0.###", InvariantCulture);

    /// <summary>
    /// Formats any value with the F# "%A" printer, so that union cases such as directions, data
    /// types and polarities become their printed case text.
    /// </summary>
    private static string showValue<T>(T value) =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<T, string>>(
            new PrintfFormat<FSharpFunc<T, string>, Unit, string, string, T>("%A")).Invoke(value);

    /// <summary>
    /// Walks the F# list and returns true as soon as an entry equals key under ordinal string
    /// equality; an empty list gives false.
    /// </summary>
    internal static bool ListContainsKey<T>(string key, T element, FSharpList<string> xs1)
    {
        for (var list = xs1; !list.IsEmpty; list = list.Tail)
        {
            if (string.Equals(key, list.Head))
                return true;
        }
        return false;
    }

    /// <summary>
    /// An empty options object passes, and so does one that holds only listed keys. Otherwise a
    /// single require call reports every unknown key together with the allowed list.
    /// </summary>
    internal static void allowedKeys(JsonObject options, FSharpList<string> allowed)
    {
        // The keys are collected before the check, so the message names every unknown key at once
        // and not just the first one found.
        var unknown = options.Select(kv => kv.Key).Where(key => !allowed.Contains(key)).ToList();
        require(unknown.Count == 0,
            "options",
            $"Unknown option(s): {string.Join(", ", unknown)}; allowed: {string.Join(", ", allowed)}");
    }

    /// <summary>
    /// Reads an integer option, with fallback used as the default. Parse, type and range failures
    /// come back as an ArgumentException that names the option key.
    /// </summary>
    internal static int getInt(JsonObject options, string key, int fallback)
    {
        try
        {
            // The qualified name reaches the EngineeringCommon version, because an unqualified
            // getInt here would resolve to this method and call itself.
            return EngineeringCommon.getInt(options, key, fallback);
        }
        catch (Exception e) when
            (e is InvalidOperationException or FormatException or OverflowException)
        {
            throw new ArgumentException($"{key} must be an integer", key);
        }
    }

    /// <summary>
    /// A missing key and an explicit JSON null both give a fresh empty object, so callers can read
    /// sub-options without checking for absence. Any other non-object value is rejected.
    /// </summary>
    internal static JsonObject getObj(JsonObject options, string key)
    {
        if (options[key] is null)
            return new JsonObject();
        if (options[key] is JsonObject obj)
            return obj;
        throw new ArgumentException($"{key} must be an object", key);
    }

    /// <summary>
    /// Passes value through unchanged when it is finite; NaN and both infinities are reported under
    /// the given key.
    /// </summary>
    internal static double finite(string key, double value)
    {
        require(double.IsFinite(value), key, $"{key} must be finite");
        return value;
    }

    /// <summary>
    /// Reads a real option, requires it to be finite and then requires low &lt;= value &lt;= high,
    /// both ends inclusive. For example, sparePercent 50 passes and 50.5 fails with "between 10 and
    /// 50".
    /// </summary>
    internal static double bounded(JsonObject options, string key, double fallback, double low, double high)
    {
        var value = finite(key, getReal(options, key, fallback));
        require(value >= low && value <= high,
            key,
            $"{key} must be between {fmt(low)} and {fmt(high)}");
        return value;
    }

    /// <summary>
    /// Same ordinal membership test as ListContainsKey. It returns true on the first equal entry
    /// and false for an empty list.
    /// </summary>
    internal static bool ListContainsName<T>(string name, T element, FSharpList<string> xs1)
    {
        for (var list = xs1; !list.IsEmpty; list = list.Tail)
        {
            if (string.Equals(name, list.Head))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Records one address declaration in declarations, where each key is a normalized address and
    /// each value is "direction|dataType".
    /// </summary>
    internal static void RegisterDeclaration(Dictionary<string, string> declarations, string dir, string dataType, FSharpOption<string> address)
    {
        // An F# None option is null at run time, so declarations without an address are skipped
        // and never conflict.
        if (address is null)
        {
            return;
        }

        var value = address.Value;
        var key = normalizePhysicalOrPlant(value);
        var signature = dir + "|" + dataType;
        // Example: "%ix0.0" declared as an input of one type and " %IX0.0" as an input of another
        // both normalize to "%IX0.0" with different signatures, so the second one throws.
        if (declarations.TryGetValue(key, out var previous) && !string.Equals(previous, signature))
        {
            var message = "Conflicting binding declaration at " + key;
            throw new ArgumentException(message, "ioChannels");
        }

        // Re-declaring an address with the same signature is allowed; the entry is simply written
        // again.
        declarations[key] = signature;
    }

    /// <summary>
    /// Registers every input and output of one block of IO specs under its channel address.
    /// </summary>
    internal static void RegisterIoSpecDeclarations(Dictionary<string, string> declarations, FSharpList<string> ioSpecs)
    {
        // Inputs and outputs go into the same dictionary, so one address that is declared as an
        // input in one spec and as an output in another counts as a conflict.
        var parsed = StructuredIoSpec.parseSpecs(ioSpecs);
        for (var inputs = parsed.Inputs; !inputs.IsEmpty; inputs = inputs.Tail)
            RegisterDeclaration(declarations, "input", inputs.Head.DataType, inputs.Head.ChannelOpt);
        for (var outputs = parsed.Outputs; !outputs.IsEmpty; outputs = outputs.Tail)
            RegisterDeclaration(declarations, "output", outputs.Head.DataType, outputs.Head.ChannelOpt);
    }

    /// <summary>
    /// A physical PLC address ("%ix0.0") is trimmed and upper-cased; a plant channel name is only
    /// trimmed, so its spelling is kept.
    /// </summary>
    internal static string normalizePhysicalOrPlant(string addr)
    {
        // A null address becomes an empty key. Trimming happens before the "%" test, so " %ix0.0"
        // is still treated as physical and upper-cased.
        var text = (addr ?? "").Trim();
        return text.StartsWith("%", StringComparison.Ordinal) ? text.ToUpperInvariant() : text;
    }

    /// <summary>
    /// Ordinal membership test over an F# list; returns false when the list is empty.
    /// </summary>
    internal static bool ListContainsValue<T>(string value, T element, FSharpList<string> xs1)
    {
        for (var list = xs1; !list.IsEmpty; list = list.Tail)
        {
            if (string.Equals(value, list.Head))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Ordinal membership test over an F# list, stopping at the first match.
    /// </summary>
    internal static bool ListContainsText<T>(string value, T element, FSharpList<string> xs1)
    {
        for (var list = xs1; !list.IsEmpty; list = list.Tail)
        {
            if (string.Equals(value, list.Head))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Builds the binding plan for ir and then validates it. It throws an ArgumentException when
    /// one normalized address carries two direction/type signatures, either among the built
    /// channels or among the IO specs and observe declarations. The builder's result is returned
    /// unchanged.
    /// </summary>
    public static IoBindingPlanV2 bindingPlan(ControlProjectIr ir)
    {
        // Every system named by a work, an observe or a variable is collected, plus every active
        // system. Distinct keeps only the first occurrence, so systems stay in first-seen order.
        var names = ir.Works.Select(w => w.SystemName)
            .Concat(ir.Observes.Select(o => o.SystemName))
            .Concat(ir.Variables.Select(v => v.SystemName))
            .Concat(ir.ActiveSystems)
            .Distinct().ToList();
        // Each system is declared with its name as both id and name and with all member lists
        // empty. It is marked active only when it appears in ir.ActiveSystems.
        var systems = ListModule.OfSeq(
            names.Select(name => new SystemDecl(
                name,
                name,
                ir.ActiveSystems.Contains(name) ? SystemKind.ActiveSystem : SystemKind.PassiveSystem,
                FSharpList<int>.Empty,
                FSharpList<VariableDecl>.Empty,
                FSharpList<ObserveDecl>.Empty,
                FSharpList<ApiDecl>.Empty,
                FSharpList<WorkDecl>.Empty,
                FSharpList<WorkDecl>.Empty,
                FSharpList<FlowDecl>.Empty,
                FSharpList<CausalLink>.Empty,
                FSharpList<MutexPair>.Empty,
                FSharpList<ZoneMutexDecl>.Empty)));

        // The document carries over the IR's schema, versions, project identity and id registry,
        // and declares no products.
        var doc = new SdfDocument(ir.Schema, ir.SchemaVersion, ir.LanguageVersion,
            new ProjectDecl(ir.ProjectUid, ir.ProjectName,
                ir.ActiveSystems,
                FSharpList<ProductDecl>.Empty,
                systems),
            ir.Minted4IdRegistry);

        // The builder receives both the minimal document and the full IR, so the channel details
        // still come from ir.
        var result = IoBindingBuilderV2.build(doc, ir);
        // Maps each normalized channel address to the printed "Direction|DataType" of the first
        // channel that used it.
        var bindingDirs = new Dictionary<string, string>(StringComparer.Ordinal);
        for (var channels = result.Channels; !channels.IsEmpty; channels = channels.Tail)
        {
            var c = channels.Head;
            // The PLC address wins over the plant channel; a channel with neither is skipped by
            // this check.
            var address = c.PlcAddressOpt ?? c.PlantChannel;
            if (address is not null)
            {
                var key = normalizePhysicalOrPlant(address.Value);
                // The signature uses the "%A" printed forms, so two channels conflict only when
                // their printed direction or data type differs.
                var signature = string.Concat(showValue(c.Direction), "|", showValue(c.DataType));
                if (bindingDirs.TryGetValue(key, out var previous) &&
                    !string.Equals(previous, signature, StringComparison.Ordinal))
                    throw new ArgumentException(
                        $"Conflicting type/direction at {key}", "ioChannels");
                bindingDirs[key] = signature;
            }
        }

        // A second check over the raw declarations. Unlike bindingDirs it uses the spec's own data
        // type text and the words "input" and "output".
        var addressTypes = new Dictionary<string, string>(StringComparer.Ordinal);
        for (var works = ir.Works; !works.IsEmpty; works = works.Tail)
        {
            var writer = works.Head;
            // For language version "ds2/v2" only works in active systems are checked; for any
            // other version every work is checked.
            if (string.Equals(ir.LanguageVersion, "ds2/v2")
                    && !ir.ActiveSystems.Contains(writer.SystemName))
                continue;
            RegisterIoSpecDeclarations(addressTypes, writer.IoSpecs);
            for (var calls = writer.CallBindings; !calls.IsEmpty; calls = calls.Tail)
                RegisterIoSpecDeclarations(addressTypes, calls.Head.IoSpecs);
        }
        for (var observes = ir.Observes; !observes.IsEmpty; observes = observes.Tail)
        {
            var observe = observes.Head;
            if (string.Equals(ir.LanguageVersion, "ds2/v2")
                    && !ir.ActiveSystems.Contains(observe.SystemName))
                continue;
            // A structured observe block contributes only its inputs. When parsing gives None, the
            // declaration's own type name and address are registered as a single input.
            var parsed = StructuredIoSpec.parseObserveBlock(observe.Declaration);
            if (parsed is not null)
            {
                for (var inputs = parsed.Value.Inputs; !inputs.IsEmpty; inputs = inputs.Tail)
                    RegisterDeclaration(addressTypes, "input",
                        inputs.Head.DataType, inputs.Head.ChannelOpt);
            }
            else
            {
                RegisterDeclaration(addressTypes, "input",
                    observe.Declaration.TypeName, observe.Declaration.AddressOpt);
            }
        }
        // Both dictionaries are only used to detect conflicts; nothing from them is added to the
        // result.
        return result;
    }

    /// <summary>
    /// Ordinary doubles order by &lt; and &gt;. Only when neither holds and they are not equal,
    /// which means a NaN is involved, is the decision left to the given F# comparer.
    /// </summary>
    private static int CompareDoubles(IComparer comp, double x, double y)
        => x < y ? -1
            : x > y ? 1
            : x == y ? 0
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);

    /// <summary>
    /// Unlike ==, this treats two NaN values as equal; any other pair compares with plain ==.
    /// </summary>
    private static bool EqualOrBothNaN(double x, double y)
        => x == y || (double.IsNaN(x) && double.IsNaN(y));

    /// <summary>
    /// The last part of the row ordering: scale, then offset, then the unit under ordinal order.
    /// </summary>
    internal static int CompareScaleOffsetUnit(IoChannelRow @this, IoChannelRow obj, Unit unitVar)
    {
        var result = CompareDoubles(LanguagePrimitives.GenericComparer, @this.rowScale, obj.rowScale);
        if (result != 0) return result;
        result = CompareDoubles(LanguagePrimitives.GenericComparer, @this.rowOffset, obj.rowOffset);
        if (result != 0) return result;
        return string.CompareOrdinal(@this.rowUnit, obj.rowUnit);
    }

    /// <summary>
    /// n is the result carried over from the Polarity step. A positive n is returned as is, and
    /// zero moves on to Direction, Release, Initial, Controller and then scale, offset and unit.
    /// </summary>
    internal static int CompareDirectionAndInit(IoChannelRow @this, IoChannelRow obj, int n, Unit unitVar)
    {
        if (n > 0) return n;
        var result = string.CompareOrdinal(@this.rowDirection, obj.rowDirection);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowRelease, obj.rowRelease);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowInitial, obj.rowInitial);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowController, obj.rowController);
        if (result != 0) return result;
        return CompareScaleOffsetUnit(@this, obj, null);
    }

    /// <summary>
    /// Owners are compared element by element through F# list comparison, and then Safe, Bound,
    /// Symbol and Polarity are compared.
    /// </summary>
    internal static int CompareOwnersAndBound(IoChannelRow @this, IoChannelRow obj, Unit unitVar)
    {
        var result = @this.rowOwners.CompareTo(obj.rowOwners, LanguagePrimitives.GenericComparer);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowSafe, obj.rowSafe);
        if (result != 0) return result;
        // Gives -1, 0 or 1, so an unbound row sorts before a bound one.
        result = (@this.rowBound ? 1 : 0) - (obj.rowBound ? 1 : 0);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowSymbol, obj.rowSymbol);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowPolarity, obj.rowPolarity);
        // A negative Polarity result ends the comparison here. A positive one is handed on and
        // returned at once by CompareDirectionAndInit, and zero continues, so the steps form one
        // field-by-field order.
        if (result < 0) return result;
        return CompareDirectionAndInit(@this, obj, result, null);
    }

    /// <summary>
    /// n is the Id comparison from CompareTo, which is never negative here. A positive n ends the
    /// comparison, and zero continues with Kind, Logical, Address and DataType.
    /// </summary>
    internal static int CompareKindAndAddress(IoChannelRow @this, IoChannelRow obj, int n, Unit unitVar)
    {
        if (n > 0) return n;
        var result = string.CompareOrdinal(@this.rowKind, obj.rowKind);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowLogical, obj.rowLogical);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowAddress, obj.rowAddress);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowDataType, obj.rowDataType);
        if (result != 0) return result;
        return CompareOwnersAndBound(@this, obj, null);
    }

    /// <summary>
    /// Same tail as CompareScaleOffsetUnit, except that a NaN pair is decided by the caller's
    /// comparer and not by the generic one.
    /// </summary>
    internal static int CompareScaleOffsetUnitWithComparer(IComparer comp, IoChannelRow @this, IoChannelRow objTemp, Unit unitVar)
    {
        var result = CompareDoubles(comp, @this.rowScale, objTemp.rowScale);
        if (result != 0) return result;
        result = CompareDoubles(comp, @this.rowOffset, objTemp.rowOffset);
        if (result != 0) return result;
        return string.CompareOrdinal(@this.rowUnit, objTemp.rowUnit);
    }

    /// <summary>
    /// Mirror of CompareDirectionAndInit for the comparer-taking path, with n playing the same
    /// carried-result role.
    /// </summary>
    internal static int CompareDirectionWithComparer(IComparer comp, IoChannelRow @this, IoChannelRow objTemp, int n, Unit unitVar)
    {
        if (n > 0) return n;
        var result = string.CompareOrdinal(@this.rowDirection, objTemp.rowDirection);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowRelease, objTemp.rowRelease);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowInitial, objTemp.rowInitial);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowController, objTemp.rowController);
        if (result != 0) return result;
        return CompareScaleOffsetUnitWithComparer(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Mirror of CompareOwnersAndBound, except that the owner lists are compared with the caller's
    /// comparer.
    /// </summary>
    internal static int CompareOwnersWithComparer(IComparer comp, IoChannelRow @this, IoChannelRow objTemp, Unit unitVar)
    {
        var result = @this.rowOwners.CompareTo(objTemp.rowOwners, comp);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowSafe, objTemp.rowSafe);
        if (result != 0) return result;
        result = (@this.rowBound ? 1 : 0) - (objTemp.rowBound ? 1 : 0);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowSymbol, objTemp.rowSymbol);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowPolarity, objTemp.rowPolarity);
        if (result < 0) return result;
        return CompareDirectionWithComparer(comp, @this, objTemp, result, null);
    }

    /// <summary>
    /// Entry point of the comparer-taking chain after the Id step. It follows the same field order
    /// as CompareKindAndAddress.
    /// </summary>
    internal static int CompareKindWithComparer(IComparer comp, IoChannelRow @this, IoChannelRow objTemp, int n, Unit unitVar)
    {
        if (n > 0) return n;
        var result = string.CompareOrdinal(@this.rowKind, objTemp.rowKind);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowLogical, objTemp.rowLogical);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowAddress, objTemp.rowAddress);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.rowDataType, objTemp.rowDataType);
        if (result != 0) return result;
        return CompareOwnersWithComparer(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Folds every field, Id included, into one int. Null strings add 0, and the doubles and the
    /// owner list are hashed through the given comparer.
    /// </summary>
    internal static int GetRowHashCode(IEqualityComparer comp, IoChannelRow @this, Unit unitVar)
    {
        var hash = 0;
        // Each step adds the value to a fixed constant and to the old hash shifted left by 6 and
        // right by 2. Because of this the result depends on the order of the fields, which run
        // from Unit back to Id.
        void Mix(int value) => hash = -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        Mix(@this.rowUnit?.GetHashCode() ?? 0);
        Mix(LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.rowOffset));
        Mix(LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.rowScale));
        Mix(@this.rowController?.GetHashCode() ?? 0);
        Mix(@this.rowInitial?.GetHashCode() ?? 0);
        Mix(@this.rowRelease?.GetHashCode() ?? 0);
        Mix(@this.rowDirection?.GetHashCode() ?? 0);
        Mix(@this.rowPolarity?.GetHashCode() ?? 0);
        Mix(@this.rowSymbol?.GetHashCode() ?? 0);
        Mix(@this.rowBound ? 1 : 0);
        Mix(@this.rowSafe?.GetHashCode() ?? 0);
        // Hashes the owner list through the given comparer, so two rows whose owners are in a
        // different order usually hash differently.
        Mix(@this.rowOwners.GetHashCode(comp));
        Mix(@this.rowDataType?.GetHashCode() ?? 0);
        Mix(@this.rowAddress?.GetHashCode() ?? 0);
        Mix(@this.rowLogical?.GetHashCode() ?? 0);
        Mix(@this.rowKind?.GetHashCode() ?? 0);
        Mix(@this.rowId?.GetHashCode() ?? 0);
        return hash;
    }

    /// <summary>
    /// Compares the fields from Symbol onward. Scale and offset use plain ==, so a NaN there makes
    /// two otherwise identical rows unequal.
    /// </summary>
    internal static bool RowValuesEqual(IoChannelRow @this, IoChannelRow obj, Unit unitVar)
        => string.Equals(@this.rowSymbol, obj.rowSymbol)
            && string.Equals(@this.rowPolarity, obj.rowPolarity)
            && string.Equals(@this.rowDirection, obj.rowDirection)
            && string.Equals(@this.rowRelease, obj.rowRelease)
            && string.Equals(@this.rowInitial, obj.rowInitial)
            && string.Equals(@this.rowController, obj.rowController)
            && @this.rowScale == obj.rowScale
            && @this.rowOffset == obj.rowOffset
            && string.Equals(@this.rowUnit, obj.rowUnit);

    /// <summary>
    /// Equality used by IStructuralEquatable. It checks every field in declaration order and
    /// compares owners with the given comparer.
    /// </summary>
    internal static bool RowEqualsWithComparer(IoChannelRow @this, IoChannelRow obj, IEqualityComparer comp, Unit unitVar)
        => string.Equals(@this.rowId, obj.rowId)
            && string.Equals(@this.rowKind, obj.rowKind)
            && string.Equals(@this.rowLogical, obj.rowLogical)
            && string.Equals(@this.rowAddress, obj.rowAddress)
            && string.Equals(@this.rowDataType, obj.rowDataType)
            && @this.rowOwners.Equals(obj.rowOwners, comp)
            && string.Equals(@this.rowSafe, obj.rowSafe)
            && @this.rowBound == obj.rowBound
            && RowValuesEqual(@this, obj, null);

    /// <summary>
    /// Tail of IEquatable equality. Unlike RowValuesEqual, it treats scales or offsets that are NaN
    /// on both sides as equal.
    /// </summary>
    internal static bool RowDirectionScaleEqual(IoChannelRow @this, IoChannelRow obj, Unit unitVar)
        => string.Equals(@this.rowDirection, obj.rowDirection)
            && string.Equals(@this.rowRelease, obj.rowRelease)
            && string.Equals(@this.rowInitial, obj.rowInitial)
            && string.Equals(@this.rowController, obj.rowController)
            && EqualOrBothNaN(@this.rowScale, obj.rowScale)
            && EqualOrBothNaN(@this.rowOffset, obj.rowOffset)
            && string.Equals(@this.rowUnit, obj.rowUnit);

    /// <summary>
    /// Field-by-field check after the Id, with the owner lists compared through F# generic
    /// equality.
    /// </summary>
    internal static bool RowEqualsStructural(IoChannelRow @this, IoChannelRow obj, Unit unitVar)
        => string.Equals(@this.rowKind, obj.rowKind)
            && string.Equals(@this.rowLogical, obj.rowLogical)
            && string.Equals(@this.rowAddress, obj.rowAddress)
            && string.Equals(@this.rowDataType, obj.rowDataType)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.rowOwners, obj.rowOwners)
            && string.Equals(@this.rowSafe, obj.rowSafe)
            && @this.rowBound == obj.rowBound
            && string.Equals(@this.rowSymbol, obj.rowSymbol)
            && string.Equals(@this.rowPolarity, obj.rowPolarity)
            && RowDirectionScaleEqual(@this, obj, null);

    /// <summary>
    /// Tail of IoModuleSizing ordering: a positive carried n is returned at once; otherwise
    /// Capacity, Spare, Part and Manufacturer are compared in that order.
    /// </summary>
    internal static int CompareSizingCapacity(IoModuleSizing @this, IoModuleSizing obj, int n, Unit unitVar)
    {
        if (n > 0) return n;
        var result = @this.sizingCapacity.CompareTo(obj.sizingCapacity);
        if (result != 0) return result;
        result = @this.sizingSpare.CompareTo(obj.sizingSpare);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.sizingPart, obj.sizingPart);
        if (result != 0) return result;
        return string.CompareOrdinal(@this.sizingManufacturer, obj.sizingManufacturer);
    }

    /// <summary>
    /// Compares Count, Capacity and Spare numerically, then Part and Manufacturer under ordinal
    /// order.
    /// </summary>
    internal static int CompareSizingCounts(IoModuleSizing @this, IoModuleSizing objTemp, Unit unitVar)
    {
        var result = @this.sizingCount.CompareTo(objTemp.sizingCount);
        if (result != 0) return result;
        result = @this.sizingCapacity.CompareTo(objTemp.sizingCapacity);
        if (result != 0) return result;
        result = @this.sizingSpare.CompareTo(objTemp.sizingSpare);
        if (result != 0) return result;
        result = string.CompareOrdinal(@this.sizingPart, objTemp.sizingPart);
        if (result != 0) return result;
        return string.CompareOrdinal(@this.sizingManufacturer, objTemp.sizingManufacturer);
    }

    /// <summary>
    /// Full sizing order used by the comparer-taking CompareTo: Kind, then Used, Target and Width,
    /// then the count chain.
    /// </summary>
    internal static int CompareSizingByKind(IoModuleSizing @this, IoModuleSizing objTemp, Unit unitVar)
    {
        var result = string.CompareOrdinal(@this.sizingKind, objTemp.sizingKind);
        if (result != 0) return result;
        result = @this.sizingUsed.CompareTo(objTemp.sizingUsed);
        if (result != 0) return result;
        result = @this.sizingTarget.CompareTo(objTemp.sizingTarget);
        if (result != 0) return result;
        result = @this.sizingWidth.CompareTo(objTemp.sizingWidth);
        if (result != 0) return result;
        return CompareSizingCounts(@this, objTemp, null);
    }

    /// <summary>
    /// Compares Used, Target, Width and Count. A positive Count result is handed to
    /// CompareSizingCapacity, which returns it unchanged.
    /// </summary>
    internal static int CompareSizingAfterKind(IoModuleSizing @this, IoModuleSizing obj, Unit unitVar)
    {
        var result = @this.sizingUsed.CompareTo(obj.sizingUsed);
        if (result != 0) return result;
        result = @this.sizingTarget.CompareTo(obj.sizingTarget);
        if (result != 0) return result;
        result = @this.sizingWidth.CompareTo(obj.sizingWidth);
        if (result != 0) return result;
        result = @this.sizingCount.CompareTo(obj.sizingCount);
        if (result < 0) return result;
        return CompareSizingCapacity(@this, obj, result, null);
    }

    /// <summary>
    /// Same mixing rule as the row hash. The ints enter the hash directly, and null strings add 0,
    /// running from Manufacturer back to Kind.
    /// </summary>
    internal static int GetSizingHashCode(IoModuleSizing @this, Unit unitVar)
    {
        var hash = 0;
        void Mix(int value) => hash = -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        Mix(@this.sizingManufacturer?.GetHashCode() ?? 0);
        Mix(@this.sizingPart?.GetHashCode() ?? 0);
        Mix(@this.sizingSpare);
        Mix(@this.sizingCapacity);
        Mix(@this.sizingCount);
        Mix(@this.sizingWidth);
        Mix(@this.sizingTarget);
        Mix(@this.sizingUsed);
        Mix(@this.sizingKind?.GetHashCode() ?? 0);
        return hash;
    }

    /// <summary>
    /// Compares all nine fields; the strings use ordinal equality.
    /// </summary>
    internal static bool SizingValuesEqual(IoModuleSizing @this, IoModuleSizing obj, Unit unitVar)
        => string.Equals(@this.sizingKind, obj.sizingKind)
            && @this.sizingUsed == obj.sizingUsed
            && @this.sizingTarget == obj.sizingTarget
            && @this.sizingWidth == obj.sizingWidth
            && @this.sizingCount == obj.sizingCount
            && @this.sizingCapacity == obj.sizingCapacity
            && @this.sizingSpare == obj.sizingSpare
            && string.Equals(@this.sizingPart, obj.sizingPart)
            && string.Equals(@this.sizingManufacturer, obj.sizingManufacturer);

    /// <summary>
    /// Same comparison through the public properties, except that a null obj gives false.
    /// </summary>
    internal static bool SizingEqualsNullable(IoModuleSizing @this, IoModuleSizing obj, Unit unitVar) => obj != null
            && string.Equals(@this.Kind, obj.Kind)
            && @this.Used == obj.Used
            && @this.Target == obj.Target
            && @this.Width == obj.Width
            && @this.Count == obj.Count
            && @this.Capacity == obj.Capacity
            && @this.Spare == obj.Spare
            && string.Equals(@this.Part, obj.Part)
            && string.Equals(@this.Manufacturer, obj.Manufacturer);

    /// <summary>
    /// Turns each channel of the binding plan into one row, in the order the builder returns them.
    /// </summary>
    public static FSharpList<IoChannelRow> channels(ControlProjectIr ir)
        => ListModule.OfSeq(bindingPlan(ir).Channels.Select(c =>
        {
            var isInput = c.Direction.Equals(IoDirectionV2.IoDirInput);
            var isBit = c.DataType.Equals(ScalarKind.BooleanKind);
            // String channels are marked "UNSUPPORTED_TEXT". Otherwise direction and type pick the
            // kind: a boolean input is DI, any other input AI, a boolean output DO and any other
            // output AO.
            var kind = c.DataType.Equals(ScalarKind.StringKind)
                ? "UNSUPPORTED_TEXT"
                : isInput ? (isBit ? "DI" : "AI") : (isBit ? "DO" : "AO");
            // The PLC address is preferred over the plant channel, and a channel with neither is
            // written as "UNBOUND" and marked unbound.
            var address = c.PlcAddressOpt ?? c.PlantChannel;
            // Owners are the distinct writer work ids in first-seen order. Safe and release values
            // are "NOT_APPLICABLE" for inputs. Data type, polarity and the value fields hold their
            // "%A" printed text.
            return new IoChannelRow(
                c.ChannelUid,
                kind,
                c.LogicalPath,
                address is null ? "UNBOUND" : address.Value,
                showValue(c.DataType),
                ListModule.OfSeq(c.Writers.Select(w => w.WriterWorkId).Distinct()),
                isInput ? "NOT_APPLICABLE" : showValue(c.SafeValue),
                c.PlcAddressOpt is not null || c.PlantChannel is not null,
                c.PlcSymbol,
                showValue(c.Polarity),
                isInput ? "INPUT" : "OUTPUT",
                isInput ? "NOT_APPLICABLE" : showValue(c.ReleaseValue),
                showValue(c.InitialValue),
                c.OwnerControllerId,
                c.Transform.Scale,
                c.Transform.Offset,
                c.Transform.LogicalUnit);
        }));

    /// <summary>
    /// The vendor names that makeSizing accepts; makeSizing compares them with the lower-cased
    /// vendor option.
    /// </summary>
    public static FSharpList<string> supportedSizingVendors => AddressParsing.VendorRegistry.VendorNames;

    /// <summary>
    /// Letters, digits and underscore count as identifier characters, and so does any character at
    /// or above code 128.
    /// </summary>
    internal static bool IsIdentifierChar(char c)
        => char.IsLetterOrDigit(c) || c == '_' || c >= 128;

    /// <summary>
    /// Returns true only when token occurs in expr as a whole identifier. Blank input on either
    /// side gives false.
    /// </summary>
    internal static bool exprMentionsToken(string expr, string token)
    {
        if (string.IsNullOrWhiteSpace(expr) || string.IsNullOrWhiteSpace(token))
            return false;
        var index = expr.IndexOf(token, StringComparison.Ordinal);
        var found = false;
        // Example: for token "x" in "xy + x", the match at 0 is followed by 'y' and is skipped.
        // The next search from index 1 finds 5, which has a space before it and the end of the
        // text after it, so it is found.
        while (index >= 0 && !found)
        {
            var startsClean = index == 0 || !IsIdentifierChar(expr[index - 1]);
            var end = index + token.Length;
            var endsClean = end >= expr.Length || !IsIdentifierChar(expr[end]);
            if (startsClean && endsClean)
                found = true;
            else
                index = expr.IndexOf(token, index + 1, StringComparison.Ordinal);
        }
        return found;
    }

    /// <summary>
    /// Addresses starting with "%MX100." or "%MX200.", in any letter case, count as internal; blank
    /// text does not.
    /// </summary>
    internal static bool isSyntheticInternalAddress(string addr)
    {
        if (string.IsNullOrWhiteSpace(addr))
            return false;
        return addr.StartsWith("%MX100.", StringComparison.OrdinalIgnoreCase)
            || addr.StartsWith("%MX200.", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns the first work, in ir.Works order, whose Id or QualifiedId equals the call's target
    /// id, or whose SystemName matches the target system and whose SourceName equals the target id.
    /// It returns None when no work matches.
    /// </summary>
    internal static FSharpOption<IrWork> FindWorkForCall(ControlProjectIr ir, IrCallSpec cb)
        => ListModule.TryFind(
            FuncConvert.FromFunc<IrWork, bool>(tw =>
                string.Equals(tw.Id, cb.TargetWorkId) ||
                string.Equals(tw.QualifiedId, cb.TargetWorkId) ||
                (string.Equals(tw.SystemName, cb.TargetSystemName) &&
                 string.Equals(tw.SourceName, cb.TargetWorkId))),
            ir.Works);

    /// <summary>
    /// Adds a normalized address to the list of work wid, skipping None, blank and internal
    /// addresses as well as duplicates.
    /// </summary>
    internal static void RegisterWorkAddress(Dictionary<string, List<string>> dict, string wid, FSharpOption<string> addrOpt)
    {
        if (addrOpt is null || string.IsNullOrWhiteSpace(addrOpt.Value) || isSyntheticInternalAddress(addrOpt.Value))
            return;
        var address = normalizePhysicalOrPlant(addrOpt.Value);
        // Only work ids that were seeded in advance have a list, so an address for any other id is
        // dropped.
        if (dict.TryGetValue(wid, out var addresses) && !addresses.Contains(address))
            addresses.Add(address);
    }

    /// <summary>
    /// Reverse index: it adds wid under the normalized address, creating the list on first use and
    /// keeping each work once.
    /// </summary>
    internal static void RegisterAddressWork(Dictionary<string, List<string>> dict, string addr, string wid)
    {
        var key = normalizePhysicalOrPlant(addr);
        if (!dict.TryGetValue(key, out var works))
        {
            works = new List<string>();
            dict[key] = works;
        }
        if (!works.Contains(wid))
            works.Add(wid);
    }

    /// <summary>
    /// Per work id, the input and output addresses the work itself declares and those its calls
    /// declare for the work they target (the calling work when no target is found). Internal
    /// scratch addresses are left out; each address is listed once, in first-seen order.
    /// </summary>
    public static FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>> resolveWorkBoundIo(ControlProjectIr ir)
    {
        // Both dictionaries are seeded with an empty list for every work, so works without any IO
        // still appear in the result.
        var inputs = new Dictionary<string, List<string>>(StringComparer.Ordinal);
        var outputs = new Dictionary<string, List<string>>(StringComparer.Ordinal);
        for (var works = ir.Works; !works.IsEmpty; works = works.Tail)
        {
            inputs[works.Head.Id] = new List<string>();
            outputs[works.Head.Id] = new List<string>();
        }

        // Parses one spec block and adds its input addresses to inputs and its output addresses to
        // outputs, both under wid.
        void register(string wid, FSharpList<string> ioSpecs)
        {
            var parsed = StructuredIoSpec.parseSpecs(ioSpecs);
            for (var list = parsed.Inputs; !list.IsEmpty; list = list.Tail)
                RegisterWorkAddress(inputs, wid, list.Head.ChannelOpt);
            for (var list = parsed.Outputs; !list.IsEmpty; list = list.Tail)
                RegisterWorkAddress(outputs, wid, list.Head.ChannelOpt);
        }

        for (var works = ir.Works; !works.IsEmpty; works = works.Tail)
        {
            var w = works.Head;
            register(w.Id, w.IoSpecs);
            for (var calls = w.CallBindings; !calls.IsEmpty; calls = calls.Tail)
            {
                var target = FindWorkForCall(ir, calls.Head);
                // Example: when work A calls work B, the call's specs are recorded under B; if no
                // work matches the target, they are recorded under A.
                register(target is null ? w.Id : target.Value.Id, calls.Head.IoSpecs);
            }
        }

        // The result map has one entry per seeded work id, each holding its input and output
        // address lists in first-seen order.
        return MapModule.OfSeq(inputs.Keys.Select(wid => new Tuple<string, Tuple<FSharpList<string>, FSharpList<string>>>(
            wid,
            new Tuple<FSharpList<string>, FSharpList<string>>(ListModule.OfSeq(inputs[wid]), ListModule.OfSeq(outputs[wid])))));
    }

    /// <summary>
    /// Blank ids and ids already present are ignored, so the owner list keeps its first-seen order
    /// without repeats.
    /// </summary>
    internal static void AddUniqueResolvedId(List<string> resolved, string id)
    {
        if (!string.IsNullOrWhiteSpace(id) && !resolved.Contains(id))
            resolved.Add(id);
    }

    /// <summary>
    /// Ordinal membership test, used here to check a work id against the entry work ids.
    /// </summary>
    internal static bool ListContainsLiteral<T>(string value, T element, FSharpList<string> xs1)
    {
        for (var list = xs1; !list.IsEmpty; list = list.Tail)
        {
            if (string.Equals(value, list.Head))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Ordinal membership test, used here to check a work id against the origin entry work ids.
    /// </summary>
    internal static bool ListContainsId<T>(string value, T element, FSharpList<string> xs1)
    {
        for (var list = xs1; !list.IsEmpty; list = list.Tail)
        {
            if (string.Equals(value, list.Head))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the rows from channels in the same order, with extra owners added. Sources are tried
    /// in order, and each owner is kept once in the order it was first found.
    /// </summary>
    public static FSharpList<IoChannelRow> channelsWithResolvedOwners(ControlProjectIr ir)
    {
        var source = channels(ir);
        var workBoundIo = resolveWorkBoundIo(ir);
        // Address keys match without regard to case here, so a plant channel that differs only in
        // case still finds its works.
        var worksByAddrIn = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        var worksByAddrOut = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        for (var works = ir.Works; !works.IsEmpty; works = works.Tail)
        {
            var w = works.Head;
            var io = workBoundIo.TryFind(w.Id);
            var inputs = io is null ? FSharpList<string>.Empty : io.Value.Item1;
            var outputs = io is null ? FSharpList<string>.Empty : io.Value.Item2;
            for (var list = inputs; !list.IsEmpty; list = list.Tail)
                RegisterAddressWork(worksByAddrIn, list.Head, w.Id);
            for (var list = outputs; !list.IsEmpty; list = list.Tail)
                RegisterAddressWork(worksByAddrOut, list.Head, w.Id);
        }

        // Maps each call id to the work that makes the call. Map.ofSeq keeps the last entry when
        // two calls share an id.
        var callOwnerByCallId = MapModule.OfSeq(
            ir.Works.SelectMany(w => w.CallBindings.Select(cb => new Tuple<string, string>(cb.CallId, w.Id))));
        // Maps each call id to its resolved target work; calls with no matching target are left
        // out.
        var callTargetByCallId = MapModule.OfSeq(
            ir.Works.SelectMany(w => w.CallBindings
                .Select(cb => new { Call = cb, Target = FindWorkForCall(ir, cb) })
                .Where(pair => pair.Target is not null)
                .Select(pair => new Tuple<string, string>(pair.Call.CallId, pair.Target.Value.Id))));
        return ListModule.Map(FuncConvert.FromFunc<IoChannelRow, IoChannelRow>(row =>
        {
            // The writer owners that channels already set come first.
            var list = new List<string>();
            for (var owners = row.Owners; !owners.IsEmpty; owners = owners.Tail)
            {
                AddUniqueResolvedId(list, owners.Head);
            }

            // A row whose logical path is a work's Id or QualifiedId is owned by that work.
            for (var works = ir.Works; !works.IsEmpty; works = works.Tail)
            {
                var work = works.Head;
                if (string.Equals(work.QualifiedId, row.Logical) || string.Equals(work.Id, row.Logical))
                {
                    AddUniqueResolvedId(list, work.Id);
                }
            }

            // A row whose logical path is a call id is owned by that call's target work, and after
            // it by the calling work.
            var callTarget = callTargetByCallId.TryFind(row.Logical);
            if (callTarget is not null)
            {
                AddUniqueResolvedId(list, callTarget.Value);
            }

            var callOwner = callOwnerByCallId.TryFind(row.Logical);
            if (callOwner is not null)
            {
                AddUniqueResolvedId(list, callOwner.Value);
            }

            // A bound row is owned by every work that declares its address in the same direction;
            // input rows look in the input index and all other rows in the output index.
            if (row.Bound && !string.Equals(row.Address, "UNBOUND"))
            {
                var worksByAddr = string.Equals(row.Direction, "INPUT") ? worksByAddrIn : worksByAddrOut;
                if (worksByAddr.TryGetValue(normalizePhysicalOrPlant(row.Address), out var addressWorks))
                {
                    foreach (var workId in addressWorks)
                    {
                        AddUniqueResolvedId(list, workId);
                    }
                }
            }

            // Only a row that still has no owner and whose logical path contains ".observe."
            // reaches this step. The row's observe is then looked up by its qualified name.
            if (list.Count == 0 && row.Logical.Contains(".observe.", StringComparison.Ordinal))
            {
                var observeOpt = ListModule.TryFind(
                    FuncConvert.FromFunc<IrScopedObserve, bool>(o => string.Equals(o.QualifiedName, row.Logical)),
                    ir.Observes);
                if (observeOpt is not null)
                {
                    var observe = observeOpt.Value;
                    var entryWorks = ListModule.Map(
                        FuncConvert.FromFunc<IrWork, string>(w => w.Id),
                        ListModule.Filter(FuncConvert.FromFunc<IrWork, bool>(w =>
                            string.Equals(w.SystemName, observe.SystemName)
                            && (ListContainsLiteral(w.Id, w.Id, ir.EntryWorkIds)
                                || ListContainsId(w.Id, w.Id, ir.OriginEntryWorkIds))), ir.Works));
                    // With no entry works in the observe's system, the owner becomes the text
                    // "system.declarationName", which is not a work id.
                    if (entryWorks.IsEmpty)
                    {
                        AddUniqueResolvedId(list,
                            observe.SystemName + "." + observe.Declaration.Name);
                    }
                    else
                    {
                        for (var ids = entryWorks; !ids.IsEmpty; ids = ids.Tail)
                        {
                            AddUniqueResolvedId(list, ids.Head);
                        }
                    }
                }
            }

            // Every field except Owners is copied unchanged from the source row.
            return new IoChannelRow(row.Id, row.Kind, row.Logical, row.Address, row.DataType, SeqModule.ToList(list),
                row.Safe, row.Bound, row.Symbol, row.Polarity, row.Direction, row.Release, row.Initial,
                row.Controller, row.Scale, row.Offset, row.Unit);
        }), source);
    }

    /// <summary>
    /// Sizes one module kind: the bound channels of that kind plus the spare margin, rounded up to
    /// whole modules. A kind's entry in partsOverrides may set channelsPerModule, partNumber and
    /// manufacturer; otherwise the given capacity and the built-in generic module are used.
    /// </summary>
    internal static IoModuleSizing sizeModule(FSharpList<IoChannelRow> channelList, double sparePct, string vendor, JsonObject overrides, Tuple<string, int> kindAndCapacity)
    {
        var kind = kindAndCapacity.Item1;
        // When partsOverrides has no entry for this kind, the result is an empty object, and every
        // value below falls back to its default.
        var part = getObj(overrides, kind);
        // channelsPerModule defaults to the capacity given for the kind and must be at least 1,
        // which also keeps the later division from dividing by zero.
        var width = getInt(part, "channelsPerModule", kindAndCapacity.Item2);
        require(width >= 1, "channelsPerModule", "channelsPerModule must be at least 1");
        var kindOpt = HardwareCatalogSchema.kindOfText(kind);
        // The built-in generic catalog entry for the kind, or null when the kind text or the
        // module is not found.
        var preset = kindOpt is null ? null : HardwareCatalogSchema.tryFindModule(HardwareCatalogSchema.builtInGeneric, kindOpt.Value);
        var partNumber = getText(part, "partNumber", preset is null ? "" : preset.Value.PartNumber);
        // With vendor "generic" in any case and a catalog entry present, the catalog's
        // manufacturer is used; otherwise the vendor text as given. An override wins in both
        // cases.
        var manufacturer = getText(part, "manufacturer",
            string.Equals(vendor.ToLowerInvariant(), "generic", StringComparison.Ordinal) && preset is not null ? preset.Value.Manufacturer : vendor);
        // Only bound rows of exactly this kind are counted, so UNBOUND and UNSUPPORTED_TEXT rows
        // never use module capacity.
        var used = channelList.Count(row => string.Equals(row.Kind, kind, StringComparison.Ordinal) && row.Bound);
        // Example: 10 used channels with 20 % spare give a target of 12, one 16-channel module,
        // and 6 spare channels.
        var target = (int)Math.Ceiling(used * (1.0 + sparePct / 100.0));
        // Rounds the target up to whole modules. For example, 5 used AI channels with 10 % spare
        // give 5.5, which rounds up to a target of 6; with 4 channels per module that is 2
        // modules, capacity 8 and 3 spare channels. A target of 0 gives no modules.
        var count = target == 0 ? 0 : (target + width - 1) / width;
        var capacity = count * width;
        return new IoModuleSizing(kind, used, target, width, count, capacity, capacity - used, partNumber, manufacturer);
    }

    /// <summary>
    /// Ordinal membership test, used by makeSizing to check the lower-cased vendor against the
    /// supported names.
    /// </summary>
    internal static bool ListContainsVendor<T>(string value, T element, FSharpList<string> xs1)
    {
        for (var list = xs1; !list.IsEmpty; list = list.Tail)
        {
            if (string.Equals(value, list.Head))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Validates the sizing options and sizes DI, DO, AI and AO in that order. It returns the spare
    /// percentage, the vendor as given and all four sizings, including those with no modules.
    /// </summary>
    public static Tuple<double, string, FSharpList<IoModuleSizing>> makeSizing(JsonObject options, FSharpList<IoChannelRow> channelList)
    {
        // sparePercent defaults to 20 and must lie between 10 and 50, both ends inclusive.
        var sparePct = bounded(options, "sparePercent", 20.0, 10.0, 50.0);
        var vendor = getText(options, "vendor", "generic");
        // The check ignores case, but the vendor text keeps its original spelling for manufacturer
        // names and for the result.
        var vendorKey = vendor.ToLowerInvariant();
        require(ListContainsVendor(vendorKey, vendorKey, supportedSizingVendors),
            "vendor",
            "vendor must be generic, LS or Siemens (or Mitsubishi, Rockwell, Omron, Beckhoff)");
        // partsOverrides may be missing. When present, it may hold entries only for DI, DO, AI and
        // AO.
        var overrides = getObj(options, "partsOverrides");
        allowedKeys(overrides, FSharpList<string>.Cons("DI",
            FSharpList<string>.Cons("DO", FSharpList<string>.Cons("AI", FSharpList<string>.Cons("AO", FSharpList<string>.Empty)))));
        // The default module widths are 16 channels for DI and DO and 4 for AI and AO.
        var list = ListModule.Map(
            FuncConvert.FromFunc<Tuple<string, int>, IoModuleSizing>(
                kindAndCapacity => sizeModule(
                    channelList,
                    sparePct,
                    vendor,
                    overrides,
                    kindAndCapacity)),
            FSharpList<Tuple<string, int>>.Cons(
                new Tuple<string, int>("DI", 16),
                FSharpList<Tuple<string, int>>.Cons(
                    new Tuple<string, int>("DO", 16),
                    FSharpList<Tuple<string, int>>.Cons(
                        new Tuple<string, int>("AI", 4),
                        FSharpList<Tuple<string, int>>.Cons(new Tuple<string, int>("AO", 4), FSharpList<Tuple<string, int>>.Empty)))));
        // Only sizings that need at least one module are grouped by part number. Two kinds that
        // both need modules and end up with the same part text fail, even when that text is empty.
        var groups = ListModule.GroupBy<IoModuleSizing, string>(
            FuncConvert.FromFunc<IoModuleSizing, string>(s => s.Part),
            ListModule.Filter(FuncConvert.FromFunc<IoModuleSizing, bool>(s => s.Count > 0), list));
        foreach (var part in groups)
        {
            require(part.Item2.Length == 1, "partsOverrides", "A part number cannot describe different channel types");
        }
        // The list keeps the fixed DI, DO, AI, AO order, whatever the grouping found.
        return new Tuple<double, string, FSharpList<IoModuleSizing>>(sparePct, vendor, list);
    }

    /// <summary>
    /// One exported I/O channel as an immutable F#-style record. It compares and sorts field by
    /// field in declaration order, using ordinal text comparison.
    /// </summary>
    [System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class IoChannelRow
        : System.IEquatable<IoChannelRow>, System.Collections.IStructuralEquatable,
        System.IComparable<IoChannelRow>, System.IComparable,
        System.Collections.IStructuralComparable
    {
        internal string rowId;
        internal string rowKind;
        internal string rowLogical;
        /// <summary>
        /// Holds a PLC address or plant channel, or "UNBOUND" when channels found neither.
        /// </summary>
        internal string rowAddress;
        internal string rowDataType;
        /// <summary>
        /// The work ids that own the channel. channelsWithResolvedOwners rebuilds this list; the
        /// other fields are copied unchanged.
        /// </summary>
        internal FSharpList<string> rowOwners;
        /// <summary>
        /// "NOT_APPLICABLE" for input rows built by channels; otherwise the printed safe value.
        /// </summary>
        internal string rowSafe;
        /// <summary>
        /// True when the channel has a PLC address or a plant channel. Only bound rows count toward
        /// module sizing and address-based owners.
        /// </summary>
        internal bool rowBound;
        internal string rowSymbol;
        internal string rowPolarity;
        internal string rowDirection;
        internal string rowRelease;
        internal string rowInitial;
        internal string rowController;
        /// <summary>
        /// Scale and offset come from the channel transform; NaN values change how the equality
        /// methods behave, as noted at each one.
        /// </summary>
        internal double rowScale;
        internal double rowOffset;
        internal string rowUnit;

        /// <summary>
        /// Read-only views of the fields, so rows cannot be changed after construction.
        /// </summary>
        public string Id => rowId;
        public string Kind => rowKind;
        public string Logical => rowLogical;
        public string Address => rowAddress;
        public string DataType => rowDataType;
        public FSharpList<string> Owners => rowOwners;
        public string Safe => rowSafe;
        public bool Bound => rowBound;
        public string Symbol => rowSymbol;
        public string Polarity => rowPolarity;
        public string Direction => rowDirection;
        public string Release => rowRelease;
        public string Initial => rowInitial;
        public string Controller => rowController;
        public double Scale => rowScale;
        public double Offset => rowOffset;
        public string Unit => rowUnit;

        /// <summary>
        /// Stores every argument as given, with no checks or normalization.
        /// </summary>
        public IoChannelRow(
            string id,
            string kind,
            string logical,
            string address,
            string dataType,
            FSharpList<string> owners,
            string safe,
            bool bound,
            string symbol,
            string polarity,
            string direction,
            string release,
            string initial,
            string controller,
            double scale,
            double offset,
            string unit)
        {
            rowId = id;
            rowKind = kind;
            rowLogical = logical;
            rowAddress = address;
            rowDataType = dataType;
            rowOwners = owners;
            rowSafe = safe;
            rowBound = bound;
            rowSymbol = symbol;
            rowPolarity = polarity;
            rowDirection = direction;
            rowRelease = release;
            rowInitial = initial;
            rowController = controller;
            rowScale = scale;
            rowOffset = offset;
            rowUnit = unit;
        }

        /// <summary>
        /// Prints the row with the F# "%+A" format, which names each field.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IoChannelRow, string>>(
            new PrintfFormat<FSharpFunc<IoChannelRow, string>, Microsoft.FSharp.Core.Unit, string, string, IoChannelRow>("%+A")).Invoke(this);

        /// <summary>
        /// Orders rows by Id first and then by the remaining fields in declaration order; a null
        /// argument sorts before this row.
        /// </summary>
        public int CompareTo(IoChannelRow obj)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    var compareTo = string.CompareOrdinal(rowId, obj.rowId);
                    // A negative Id result is returned at once, and a positive or zero one goes on
                    // into the chain that holds the remaining fields.
                    return compareTo < 0 ? compareTo : CompareKindAndAddress(this, obj, compareTo, null);
                }

                return 1;
            }

            return obj is not null ? -1 : 0;
        }
        /// <summary>
        /// Casts the argument, so an argument of another type throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((IoChannelRow)obj);
        /// <summary>
        /// Follows the same order as CompareTo(IoChannelRow), but passes comp on so that owners and
        /// NaN doubles are compared with it.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            var obj2 = (IoChannelRow)obj;
            if (this is not null)
            {
                if (obj2 is not null)
                {
                    var compareTo = string.CompareOrdinal(rowId, obj2.rowId);
                    return compareTo < 0 ? compareTo : CompareKindWithComparer(comp, this, obj2, compareTo, null);
                }

                return 1;
            }

            return obj2 is not null ? -1 : 0;
        }
        /// <summary>
        /// Both overloads use GetRowHashCode; the parameterless one uses the F# generic equality
        /// comparer.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) => this is null ? 0 : GetRowHashCode(comp, this, null);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// Compares every field, with owners compared through comp and scale and offset through
        /// plain ==.
        /// </summary>
        public bool Equals(IoChannelRow obj, System.Collections.IEqualityComparer comp) => this is null
                ? obj is null
                : obj is not null && RowEqualsWithComparer(this, obj, comp, null);
        /// <summary>
        /// Any argument that is null or not a row gives false.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            var that = this;
            var thatObj = obj as IoChannelRow;
                return thatObj is not null && that.Equals(thatObj, comp);
        }
        /// <summary>
        /// Compares Id and then the remaining fields, treating NaN scales or offsets on both sides
        /// as equal.
        /// </summary>
        public bool Equals(IoChannelRow obj) => this is null
            ? obj is null
            : obj is not null && string.Equals(rowId, obj.rowId) && RowEqualsStructural(this, obj, null);
        /// <summary>
        /// Any argument that is null or not a row gives false; rows go to the typed Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var thatObj = obj as IoChannelRow;
                return thatObj is not null && Equals(thatObj);
        }
    }

    /// <summary>
    /// Module count for one channel kind. sizeModule keeps Capacity = Count × Width and Spare =
    /// Capacity − Used.
    /// </summary>
    [System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class IoModuleSizing
        : System.IEquatable<IoModuleSizing>, System.Collections.IStructuralEquatable,
        System.IComparable<IoModuleSizing>, System.IComparable,
        System.Collections.IStructuralComparable
    {
        internal string sizingKind;
        /// <summary>
        /// Number of bound channels of this kind.
        /// </summary>
        internal int sizingUsed;
        /// <summary>
        /// Used plus the spare margin, rounded up.
        /// </summary>
        internal int sizingTarget;
        /// <summary>
        /// Channels per module.
        /// </summary>
        internal int sizingWidth;
        /// <summary>
        /// Number of whole modules needed to cover Target; 0 when Target is 0.
        /// </summary>
        internal int sizingCount;
        internal int sizingCapacity;
        /// <summary>
        /// Free channels left once all modules are installed; it can exceed the spare margin
        /// because of rounding up to whole modules.
        /// </summary>
        internal int sizingSpare;
        internal string sizingPart;
        internal string sizingManufacturer;

        public string Kind => sizingKind;
        public int Used => sizingUsed;
        public int Target => sizingTarget;
        public int Width => sizingWidth;
        public int Count => sizingCount;
        public int Capacity => sizingCapacity;
        public int Spare => sizingSpare;
        public string Part => sizingPart;
        public string Manufacturer => sizingManufacturer;

        public IoModuleSizing(
            string kind,
            int used,
            int target,
            int width,
            int count,
            int capacity,
            int spare,
            string part,
            string manufacturer)
        {
            sizingKind = kind;
            sizingUsed = used;
            sizingTarget = target;
            sizingWidth = width;
            sizingCount = count;
            sizingCapacity = capacity;
            sizingSpare = spare;
            sizingPart = part;
            sizingManufacturer = manufacturer;
        }

        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IoModuleSizing, string>>(
            new PrintfFormat<FSharpFunc<IoModuleSizing, string>, Microsoft.FSharp.Core.Unit, string, string, IoModuleSizing>("%+A")).Invoke(this);

        /// <summary>
        /// Orders by Kind under ordinal order, then by Used, Target, Width, Count, Capacity, Spare,
        /// Part and Manufacturer; a null argument sorts first.
        /// </summary>
        public int CompareTo(IoModuleSizing obj)
        {
            if (this is not null)
            {
                if (obj is not null)
                {
                    var compareTo = string.CompareOrdinal(sizingKind, obj.sizingKind);
                    if (compareTo < 0) return compareTo;
                    return compareTo > 0 ? compareTo : CompareSizingAfterKind(this, obj, null);
                }

                return 1;
            }

            return obj is not null ? -1 : 0;
        }
        public int CompareTo(object obj) => CompareTo((IoModuleSizing)obj);
        /// <summary>
        /// Gives the same order as CompareTo(IoModuleSizing). comp is not passed on, because every
        /// field is an int or a string.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) => this is not null
            ? obj is not null
                ? CompareSizingByKind(this, (IoModuleSizing)obj, null)
                : 1
            : (IoModuleSizing)obj is null
                ? 0
                : -1;
        /// <summary>
        /// Both hash overloads mix the same nine fields in the same way.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) => this is null ? 0 : GetSizingHashCode(this, null);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// All fields are compared directly, so comp has no effect on the result.
        /// </summary>
        public bool Equals(IoModuleSizing obj, System.Collections.IEqualityComparer comp) => this is null
                ? obj is null
                : obj is not null && SizingValuesEqual(this, obj, null);
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            var that = this;
            var thatObj = obj as IoModuleSizing;
                return thatObj is not null && that.Equals(thatObj, comp);
        }
        /// <summary>
        /// Compares all nine fields through the properties; a null argument gives false.
        /// </summary>
        public bool Equals(IoModuleSizing obj) => this is null
            ? obj is null
            : SizingEqualsNullable(this, obj, null);
        /// <summary>
        /// Any argument that is null or not an IoModuleSizing gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var thatObj = obj as IoModuleSizing;
                return thatObj is not null && Equals(thatObj);
        }
    }
}
