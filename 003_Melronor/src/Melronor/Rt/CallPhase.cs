using Melronor.Ir;

namespace Melronor.Rt;

/// <summary>
/// Stored as one byte per call in callPhaseBuf. The scan helpers read only Running.
/// </summary>
public enum CallPhase : byte
{
  Unissued = 0,
  Running = 1,
  Succeeded = 2,
  Pending = 3,
  Bypassed = 4,
  Failed = 5,
  Cancelled = 6,
  Interrupted = 7,
  Unsupported = 8,
}
