using System;
using Microsoft.FSharp.Core;

namespace Melronor.Rt
{
  /// <summary>
  /// One step of the execution plan's instruction stream: a stage operation code (see RtLimits
  /// OP_*) with a destination index and three operands. For pair steps (mutex, passive resource)
  /// Dst and A are the two works and B is the pair mode; C carries the item's own index.
  /// </summary>
  [Serializable]
  [Struct]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public struct Instr
  {
    internal byte op;
    internal int dst;
    internal int a;
    internal int b;
    internal int c;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public byte Op => op;
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int Dst => dst;
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public int A => a;
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public int B => b;

    public Instr(byte op, int dst, int a, int b, int c)
    {
      this.op = op;
      this.dst = dst;
      this.a = a;
      this.b = b;
      this.c = c;
    }
  }
}
