/*
 * Pairs a device name and a flow name with two classified bits, AdvCall and RetCall, in a record
 * whose fields are fixed by the constructor. Ordering compares Device, then Flow, then the two
 * bits. Equality and hashing use the same four fields, so instances work as keys in sorted or
 * hashed collections. Names are compared ordinally and case-sensitively. Null names are allowed:
 * they hash to 0 and sort before any non-null name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Melronor.PlcReverse.Classifier;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Logic;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PassiveDevice : IEquatable<PassiveDevice>, IStructuralEquatable, IComparable<PassiveDevice>, IComparable, IStructuralComparable
{
    /// <summary>
    /// An empty name and a null name are different values, because string.Equals and CompareOrdinal
    /// both tell them apart.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string DeviceName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string FlowName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ClassifiedBit AdvCallBit;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ClassifiedBit RetCallBit;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Device
    {
        [DebuggerNonUserCode]
        get
        {
            return DeviceName;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Flow
    {
        [DebuggerNonUserCode]
        get
        {
            return FlowName;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public ClassifiedBit AdvCall
    {
        [DebuggerNonUserCode]
        get
        {
            return AdvCallBit;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public ClassifiedBit RetCall
    {
        [DebuggerNonUserCode]
        get
        {
            return RetCallBit;
        }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PassiveDevice))]
    public PassiveDevice(string device, string flow, ClassifiedBit advCall, ClassifiedBit retCall)
    {
        DeviceName = device;
        FlowName = flow;
        AdvCallBit = advCall;
        RetCallBit = retCall;
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PassiveDevice, string>, Unit, string, string, PassiveDevice>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Uses the same mixing step as Arrow's: each value is added to the shifted running hash plus
    /// the constant, with wrapping overflow.
    /// </summary>
    private static int CombineHash(int hash, int value)
    {
        return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }

    public int CompareTo(PassiveDevice obj)
    {
        // A null argument reaches the overload below and returns 1.
        return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
    }

    public int CompareTo(object obj)
    {
        return CompareTo((PassiveDevice)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        PassiveDevice passiveDevice = (PassiveDevice)obj;
        if (passiveDevice == null)
        {
            return 1;
        }
        // CompareOrdinal compares UTF-16 code units, so "Z" (90) sorts before "a" (97) and the
        // order does not depend on the current culture.
        int result = string.CompareOrdinal(DeviceName, passiveDevice.DeviceName);
        if (result != 0)
        {
            return result;
        }
        result = string.CompareOrdinal(FlowName, passiveDevice.FlowName);
        if (result != 0)
        {
            return result;
        }
        // The bits are compared only when both names match exactly.
        result = AdvCallBit.CompareTo(passiveDevice.AdvCallBit, comp);
        if (result != 0)
        {
            return result;
        }
        return RetCallBit.CompareTo(passiveDevice.RetCallBit, comp);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        // Folded in reverse field order, with null names contributing 0; string.GetHashCode is
        // randomized per process on .NET, so the result differs between runs.
        hash = CombineHash(hash, RetCallBit.GetHashCode(comp));
        hash = CombineHash(hash, AdvCallBit.GetHashCode(comp));
        hash = CombineHash(hash, FlowName == null ? 0 : FlowName.GetHashCode());
        hash = CombineHash(hash, DeviceName == null ? 0 : DeviceName.GetHashCode());
        return hash;
    }

    public sealed override int GetHashCode()
    {
        return GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(PassiveDevice obj, IEqualityComparer comp)
    {
        if (obj == null)
        {
            return false;
        }
        // Names use ordinal string.Equals regardless of comp; only the two bits receive the
        // comparer.
        return string.Equals(DeviceName, obj.DeviceName)
            && string.Equals(FlowName, obj.FlowName)
            && AdvCallBit.Equals(obj.AdvCallBit, comp)
            && RetCallBit.Equals(obj.RetCallBit, comp);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        PassiveDevice passiveDevice = this;
        PassiveDevice passiveDevice2 = obj as PassiveDevice;
        if (passiveDevice2 != null)
        {
            return passiveDevice.Equals(passiveDevice2, comp);
        }
        return false;
    }

    public bool Equals(PassiveDevice obj)
    {
        if (obj == null)
        {
            return false;
        }
        return string.Equals(DeviceName, obj.DeviceName)
            && string.Equals(FlowName, obj.FlowName)
            && AdvCallBit.Equals(obj.AdvCallBit)
            && RetCallBit.Equals(obj.RetCallBit);
    }

    public sealed override bool Equals(object obj)
    {
        // A null or non-PassiveDevice obj yields false rather than throwing.
        PassiveDevice passiveDevice = obj as PassiveDevice;
        if (passiveDevice != null)
        {
            return Equals(passiveDevice);
        }
        return false;
    }
}
