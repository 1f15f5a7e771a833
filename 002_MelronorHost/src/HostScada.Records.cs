using System;
using System.Collections;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostScada
{
    static int Cmp<T>(IComparer comp, T a, T b) => LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<T>(comp, a, b);

    static bool Eq<T>(IEqualityComparer comp, T a, T b) => LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<T>(comp, a, b);

    static bool EqER<T>(T a, T b) => LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<T>(a, b);

    // ---- DeviceInst: fields after instanceId, name, kind (and x2) -------------------------------

    internal static int lwk(DeviceInst @this, DeviceInst obj, int xCompare, Unit unitVar) => lwm(LanguagePrimitives.GenericComparer, @this, obj, xCompare, null);

    internal static int lwm(IComparer comp, DeviceInst @this, DeviceInst obj, int xCompare, Unit unitVar)
    {
        if (xCompare > 0) return xCompare;
        int c = Cmp(comp, @this.y, obj.y);
        if (c != 0) return c;
        c = Cmp(comp, @this.w2, obj.w2);
        if (c != 0) return c;
        c = Cmp(comp, @this.h, obj.h);
        if (c != 0) return c;
        c = Cmp(comp, @this.works2, obj.works2);
        if (c != 0) return c;
        c = Cmp(comp, @this.alias, obj.alias);
        if (c != 0) return c;
        c = Cmp(comp, @this.pairRight, obj.pairRight);
        if (c != 0) return c;
        return Cmp(comp, @this.calledBy, obj.calledBy);
    }

    internal static bool lwn(DeviceInst @this, DeviceInst obj, IEqualityComparer comp, Unit unitVar)
    {
        return @this.x2 == obj.x2 && @this.y == obj.y && @this.w2 == obj.w2 && @this.h == obj.h
            && Eq(comp, @this.works2, obj.works2) && Eq(comp, @this.alias, obj.alias) && Eq(comp, @this.pairRight, obj.pairRight) && Eq(comp, @this.calledBy, obj.calledBy);
    }

    internal static bool lwo(DeviceInst @this, DeviceInst obj, Unit unitVar)
    {
        return @this.y.Equals(obj.y) && @this.w2.Equals(obj.w2) && @this.h.Equals(obj.h)
            && EqER(@this.works2, obj.works2) && EqER(@this.alias, obj.alias) && EqER(@this.pairRight, obj.pairRight) && EqER(@this.calledBy, obj.calledBy);
    }

    // ---- StepInst: fields after work ------------------------------------------------------------

    internal static int lwp(StepInst @this, StepInst obj, Unit unitVar) => lwq(LanguagePrimitives.GenericComparer, @this, obj, null);

    internal static int lwq(IComparer comp, StepInst @this, StepInst obj, Unit unitVar)
    {
        int c = Cmp(comp, @this.x4, obj.x4);
        if (c != 0) return c;
        c = Cmp(comp, @this.y, obj.y);
        if (c != 0) return c;
        return Cmp(comp, @this.calls, obj.calls);
    }

    // ---- DeviceUse: fields after instanceId -----------------------------------------------------

    internal static int lwr(DeviceUse @this, DeviceUse obj, Unit unitVar) => lws(LanguagePrimitives.GenericComparer, @this, obj, null);

    internal static int lws(IComparer comp, DeviceUse @this, DeviceUse obj, Unit unitVar)
    {
        int c = Cmp(comp, @this.workId, obj.workId);
        if (c != 0) return c;
        c = Cmp(comp, @this.x3, obj.x3);
        if (c != 0) return c;
        return Cmp(comp, @this.y, obj.y);
    }

    public sealed partial class Scene2d
    {
        public Scene2d(string projectName, FSharpList<string> controllers, FSharpList<DeviceInst> devices, FSharpList<DeviceUse> deviceUses, FSharpList<StepInst> steps, FSharpList<Tuple<string, string, string>> stepEdges, double width, double height)
        {
            ProjectName = projectName;
            ControllerList = controllers;
            DeviceList = devices;
            DeviceUseList = deviceUses;
            StepList = steps;
            StepEdgeList = stepEdges;
            WidthValue = width;
            HeightValue = height;
        }

        public int CompareTo(object obj, IComparer comp)
        {
            if (obj is not Scene2d o) return 1;
            int c = string.CompareOrdinal(ProjectName, o.ProjectName);
            if (c != 0) return c;
            c = Cmp(comp, ControllerList, o.ControllerList);
            if (c != 0) return c;
            c = Cmp(comp, DeviceList, o.DeviceList);
            if (c != 0) return c;
            c = Cmp(comp, DeviceUseList, o.DeviceUseList);
            if (c != 0) return c;
            c = Cmp(comp, StepList, o.StepList);
            if (c != 0) return c;
            c = Cmp(comp, StepEdgeList, o.StepEdgeList);
            if (c != 0) return c;
            c = Cmp(comp, WidthValue, o.WidthValue);
            if (c != 0) return c;
            return Cmp(comp, HeightValue, o.HeightValue);
        }

        public int CompareTo(Scene2d obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is Scene2d o && string.Equals(ProjectName, o.ProjectName) && Eq(comp, ControllerList, o.ControllerList) && Eq(comp, DeviceList, o.DeviceList)
                && Eq(comp, DeviceUseList, o.DeviceUseList) && Eq(comp, StepList, o.StepList) && Eq(comp, StepEdgeList, o.StepEdgeList)
                && WidthValue == o.WidthValue && HeightValue == o.HeightValue;
        }

        public bool Equals(Scene2d obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);

        public override bool Equals(object obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            foreach (object field in new object[] { HeightValue, WidthValue, StepEdgeList, StepList, DeviceUseList, DeviceList, ControllerList, ProjectName })
                num = -1640531527 + ((field == null ? 0 : LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<object>(comp, field)) + ((num << 6) + (num >> 2)));
            return num;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
}
