using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// One frame of the 3D scene: the scan, its time, the exit total, each work's joint state, each
/// system's device pose, the tokens in flight and the part trace of that scan.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class Mils3DFrame
{
    internal int scanValue;
    internal int timeMsValue;
    internal int exitCountValue;
    internal FSharpMap<string, JointFrameState> jointsValue;
    internal FSharpMap<string, DevicePoseFrameState> devicesValue;
    internal FSharpMap<string, TokenFrameState> tokensValue;
    internal PartTraceFrame partTraceValue;

    public Mils3DFrame(int scan, int timeMs, int exitCount, FSharpMap<string, JointFrameState> joints,
        FSharpMap<string, DevicePoseFrameState> devices, FSharpMap<string, TokenFrameState> tokens, PartTraceFrame partTrace)
    {
        scanValue = scan;
        timeMsValue = timeMs;
        exitCountValue = exitCount;
        jointsValue = joints;
        devicesValue = devices;
        tokensValue = tokens;
        partTraceValue = partTrace;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int Scan => scanValue;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int TimeMs => timeMsValue;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public int ExitCount => exitCountValue;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpMap<string, JointFrameState> Joints => jointsValue;

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpMap<string, DevicePoseFrameState> Devices => devicesValue;

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpMap<string, TokenFrameState> Tokens => tokensValue;

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public PartTraceFrame PartTrace => partTraceValue;
}
