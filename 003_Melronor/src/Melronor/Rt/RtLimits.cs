/*
 * Holds compile-time limits and opcode identifiers for the runtime: caps on works, relations and
 * pending requests, the slot capacities of four rings, and one-byte opcodes. The opcodes run
 * without gaps from 1 to 34, each named with a stage prefix from B0 to B6. FRACTAL-named opcodes
 * cover B0 through B5, except B1. Numeric order does not follow stage order, because further B3
 * and B2 codes come after the B6 epilogue code.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Rt
{
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class RtLimits
  {
    /// <summary>
    /// These are [Literal] constants, so their values are copied into any compiled code that uses
    /// them, and changing one means rebuilding those callers.
    /// </summary>
    [Literal]
    public const int MaxWorks = 1000;
    [Literal]
    public const int MaxRelations = 10000;
    [Literal]
    public const int MaxPendingRequests = 32;
    /// <summary>
    /// Capacities for four separate rings: Cmd holds 64 entries, Mailbox and Ack hold 16 each, and
    /// Event holds 128.
    /// </summary>
    [Literal]
    public const int RingCmdCapacity = 64;
    [Literal]
    public const int RingMailboxCapacity = 16;
    [Literal]
    public const int RingAckCapacity = 16;
    [Literal]
    public const int RingEventCapacity = 128;
    /// <summary>
    /// Opcodes start at 1, so a zero byte matches no opcode here.
    /// </summary>
    [Literal]
    public const byte OP_B0_PROLOGUE = (byte)1;
    [Literal]
    public const byte OP_B1_GLOBAL_GATE = (byte)2;
    [Literal]
    public const byte OP_B2_EVAL_EDGE = (byte)3;
    [Literal]
    public const byte OP_B3_APPLY_EDGE = (byte)4;
    [Literal]
    public const byte OP_B3_APPLY_CALL = (byte)5;
    [Literal]
    public const byte OP_B3_MUTEX_PAIR = (byte)6;
    [Literal]
    public const byte OP_B3_ZONE_MUTEX = (byte)7;
    [Literal]
    public const byte OP_B3_MUTEX_PEER_RESET = (byte)8;
    [Literal]
    public const byte OP_B4_WORK_NEXT_AND_OUTPUT = (byte)9;
    [Literal]
    public const byte OP_B5_COMMIT_EDGE = (byte)10;
    /// <summary>
    /// Value 11 ends the first run of stage codes. Values 12 to 15 add further B3 and B2 opcodes
    /// after it, so sorting by value does not give stage order.
    /// </summary>
    [Literal]
    public const byte OP_B6_EPILOGUE = (byte)11;
    [Literal]
    public const byte OP_B3_EXPLICIT_RESET = (byte)12;
    [Literal]
    public const byte OP_B3_FREEZE_STARTED = (byte)13;
    [Literal]
    public const byte OP_B3_PASSIVE_RESOURCE_PAIR = (byte)14;
    [Literal]
    public const byte OP_B2_NONEDGE_ADMISSION = (byte)15;
    /// <summary>
    /// Values 16 to 32 are the FRACTAL-named opcodes, again ordered by their own stage prefixes
    /// from B0 to B5.
    /// </summary>
    [Literal]
    public const byte OP_B0_FRACTAL_SYS_TOK = (byte)16;
    [Literal]
    public const byte OP_B2A_FRACTAL_CALL_COMPLETE = (byte)17;
    [Literal]
    public const byte OP_B2A_FRACTAL_TIMER = (byte)18;
    [Literal]
    public const byte OP_B2B_FRACTAL_NONEDGE_ADMISSION = (byte)19;
    [Literal]
    public const byte OP_B2B_FRACTAL_EVAL_EDGE = (byte)20;
    [Literal]
    public const byte OP_B3_FRACTAL_MUTEX_PAIR = (byte)21;
    [Literal]
    public const byte OP_B3_FRACTAL_ZONE_MUTEX = (byte)22;
    [Literal]
    public const byte OP_B3_FRACTAL_APPLY_EDGE = (byte)23;
    [Literal]
    public const byte OP_B3_FRACTAL_FREEZE_STARTED = (byte)24;
    [Literal]
    public const byte OP_B3_FRACTAL_MUTEX_PEER_RESET = (byte)25;
    [Literal]
    public const byte OP_B3_FRACTAL_EXPLICIT_RESET = (byte)26;
    [Literal]
    public const byte OP_B3_FRACTAL_RANGE_API_RESET = (byte)27;
    [Literal]
    public const byte OP_B3_FRACTAL_COMMIT_MID = (byte)28;
    [Literal]
    public const byte OP_B3_FRACTAL_CALL_DISPATCH = (byte)29;
    [Literal]
    public const byte OP_B3_FRACTAL_CALLER_FINALIZE = (byte)30;
    [Literal]
    public const byte OP_B4_FRACTAL_OUTPUT = (byte)31;
    [Literal]
    public const byte OP_B5_FRACTAL_COMMIT_EDGE = (byte)32;
    /// <summary>
    /// The two batch-arbitrate opcodes close the table at 33 and 34, one plain and one FRACTAL, so
    /// a new opcode needs a value not already used above.
    /// </summary>
    [Literal]
    public const byte OP_B2_BATCH_ARBITRATE = (byte)33;
    [Literal]
    public const byte OP_B2B_FRACTAL_BATCH_ARBITRATE = (byte)34;
  }
}
