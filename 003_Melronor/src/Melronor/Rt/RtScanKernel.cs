/*
 * Holds a scan kernel's state as mostly paired arrays with a 0 and a 1 copy, where curBuf picks
 * which copy the public readers return. Callers feed the kernel through EnqueueCommand and
 * EnqueueLatchResume, which hand a long code to enqueueRaw. They drain it through TryDequeueEvent,
 * which pops long codes from an event ring whose head wraps after 128 slots. NotifyScanElapsed
 * lets the caller report each scan's duration and allocation so the kernel can raise its overrun
 * and allocation flags. Reset and Dispose both route to resetState, and Dispose does so at most
 * once.
 */
using System;
using System.Threading;
using Melronor.Ir;

namespace Melronor.Rt
{
    [Serializable]
    public sealed partial class RtScanKernel
    {
        // ---- Kernel-owned state (double-buffered at byte[] level) ----
        internal ExecPlan plan = ExecPlan.empty;
        /// <summary>
        /// wCount is the upper bound EnqueueLatchResume checks a work index against, so a resume
        /// for an index at or past it is refused.
        /// </summary>
        internal int wCount;
        internal int cCount;
        internal int srcTotal;
        internal int flwCount;
        internal int fCount;
        internal int fStride;
        /// <summary>
        /// Each ...Buf0/...Buf1 pair holds two copies of one per-item array, and the readers below
        /// choose between them by curBuf; starting them as empty arrays means an early read throws
        /// IndexOutOfRangeException rather than NullReferenceException.
        /// </summary>
        internal byte[] phaseBuf0 = new byte[0];
        internal byte[] phaseBuf1 = new byte[0];
        internal byte[] initFinBuf0 = new byte[0];
        internal byte[] initFinBuf1 = new byte[0];
        internal byte[] outputBuf0 = new byte[0];
        internal byte[] outputBuf1 = new byte[0];
        internal byte[] latchBuf0 = new byte[0];
        internal byte[] latchBuf1 = new byte[0];
        internal long[] elapsedBuf0 = new long[0];
        internal long[] elapsedBuf1 = new long[0];
        internal int[] tokenBuf0 = new int[0];
        internal int[] tokenBuf1 = new int[0];
        internal int[] tokSpecBuf0 = new int[0];
        internal int[] tokSpecBuf1 = new int[0];
        internal int[] execIdBuf0 = new int[0];
        internal int[] execIdBuf1 = new int[0];
        internal int[] prevExecIdBuf0 = new int[0];
        internal int[] prevExecIdBuf1 = new int[0];
        internal byte[] permitBuf0 = new byte[0];
        internal byte[] permitBuf1 = new byte[0];
        internal byte[] everDrivenBuf0 = new byte[0];
        internal byte[] everDrivenBuf1 = new byte[0];
        internal byte[] prevLatchPermBuf0 = new byte[0];
        internal byte[] prevLatchPermBuf1 = new byte[0];
        internal byte[] latchReqBuf0 = new byte[0];
        internal byte[] latchReqBuf1 = new byte[0];
        internal int[] blockGenBuf0 = new int[0];
        internal int[] blockGenBuf1 = new int[0];
        internal long[] eligScanBuf0 = new long[0];
        internal long[] eligScanBuf1 = new long[0];
        internal byte[] pulseOnBuf0 = new byte[0];
        internal byte[] pulseOnBuf1 = new byte[0];
        internal long[] pulseEtBuf0 = new long[0];
        internal long[] pulseEtBuf1 = new long[0];
        internal byte[] pulseLockBuf0 = new byte[0];
        internal byte[] pulseLockBuf1 = new byte[0];
        internal byte[] pulseExpBuf0 = new byte[0];
        internal byte[] pulseExpBuf1 = new byte[0];
        internal byte[] normDrvBuf0 = new byte[0];
        internal byte[] normDrvBuf1 = new byte[0];
        internal byte[] tailActBuf0 = new byte[0];
        internal byte[] tailActBuf1 = new byte[0];
        internal long[] tailEtBuf0 = new long[0];
        internal long[] tailEtBuf1 = new long[0];
        // Sensor timer state
        internal byte[] wSnsFlagsBuf0 = new byte[0];
        internal byte[] wSnsFlagsBuf1 = new byte[0];
        internal int[] wSnsTonBuf0 = new int[0];
        internal int[] wSnsTonBuf1 = new int[0];
        internal int[] wSnsExBuf0 = new int[0];
        internal int[] wSnsExBuf1 = new int[0];

        // Cross-container sensor timer state
        internal byte[] cSenseFlagsBuf = new byte[0];
        internal int[] cSenseTonMsBuf = new int[0];
        internal int[] cSenseExecPrevBuf = new int[0];

        internal byte[] startSig = new byte[0];
        internal byte[] transferClaimed = new byte[0];
        internal byte[] directStarts = new byte[0];
        internal byte[] acceptedStarts = new byte[0];
        internal byte[] resetSig = new byte[0];
        internal byte[] selfRearm = new byte[0];
        internal byte[] mutexOk = new byte[0];
        internal byte[] callsDone = new byte[0];
        internal byte[] unlatchAuth = new byte[0];
        internal byte[] faultHs03 = new byte[0];
        internal byte[] edgeFire = new byte[0];
        internal int[] edgeConsumedExec = new int[0];
        // Shared ExecId active counts
        internal int[] zmActive = new int[0];
        /// <summary>
        /// callPhaseBuf and callTgtExecBuf are single arrays that ReadCallPhase and
        /// ReadCallTargetExecId read directly, without going through curBuf.
        /// </summary>
        internal byte[] callPhaseBuf = new byte[0];
        internal int[] callTgtExecBuf = new int[0];
        // CallCommand ExecId slots
        internal int[] callCmdExecBuf = new int[0];
        internal byte[] sysTokBuf = new byte[0];
        // Write-baked token buffers
        internal int[] tokMid = new int[0];
        internal int[] tokSpecMid = new int[0];
        internal byte[] flowTokBuf = new byte[0];
        internal byte[] guardWhen = new byte[0];
        internal byte[] guardSkip = new byte[0];
        internal byte[] guardWhile = new byte[0];

        // Scratch buffers (preallocated, RT-safe)
        internal byte[] preElig = new byte[0];
        internal long[] eligScanNow = new long[0];
        internal int[] resumeTokScratch = new int[0];
        internal int[] zmOrderScratch = new int[0];
        internal byte[] edgeBaseOk = new byte[0];
        internal long[] edgeEligScratch = new long[0];

        // Preallocated scratch
        internal int[] candOrderScratch = new int[0];
        internal byte[] guardCall = new byte[0];
        internal byte[] guardCallWhile = new byte[0];
        internal byte[] doneNow = new byte[0];
        internal byte[] normDoneNow = new byte[0];
        internal byte[] midTailAct = new byte[0];
        // Flatten scratch
        internal int[] tokenFields = new int[0];
        internal int[] workTokenFields = new int[0];
        internal byte[] workWriteMask = new byte[0];
        internal byte[] workFieldOwn = new byte[0];
        internal byte[] workFieldMeas = new byte[0];
        internal int[] edgeScratchTf = new int[0];
        internal byte[] edgeScratchOwn = new byte[0];
        internal byte[] edgeScratchMeas = new byte[0];
        internal int[] evalStack = new int[0];
        internal byte[] evalMeasStack = new byte[0];

        // Command/Event ring buffers
        internal long[] cmdRing = new long[0];
        internal long[] mailboxRing = new long[0];
        internal long[] ackRing = new long[0];
        internal long[] evtRing = new long[0];
        internal int cmdHead;
        internal int cmdTail;
        internal int cmdCount;
        /// <summary>
        /// evtHead is the ring index of the next event to read; TryDequeueEvent advances it and
        /// evtCount, which EventCount reads with Volatile.Read because it is changed through
        /// Interlocked.
        /// </summary>
        internal int evtHead;
        internal int evtTail;
        internal int evtCount;
        internal byte inputRejectedFlag;
        internal byte eventOverflowFlag;
        // RT allocation violation flag
        internal byte rtAllocViolationFlag;
        internal byte scanOverrunFlag;
        /// <summary>
        /// curBuf selects the published copy of every paired buffer: 0 means the ...Buf0 arrays,
        /// any other value the ...Buf1 arrays.
        /// </summary>
        internal int curBuf;
        internal long scanCounter;
        internal int exitCounter;
        internal int nextTokenId = 1;
        /// <summary>
        /// disposed is an int rather than a bool so Dispose can flip it with Interlocked.Exchange.
        /// </summary>
        internal int disposed;
        internal byte originBootStage;

        /// <summary>
        /// A private constructor means no outside code can create an instance with new, so any
        /// instance comes from a member of this partial class.
        /// </summary>
        private RtScanKernel()
        {
        }

        // ---- Properties ----
        public ExecPlan Plan => plan;
        public long ScanIndex => scanCounter;
        public int ExitCount => exitCounter;
        public byte InputRejected => inputRejectedFlag;
        public byte EventOverflow => eventOverflowFlag;
        public byte RtAllocViolation => rtAllocViolationFlag;
        public byte ScanOverrunFault => scanOverrunFlag;
        public int EventCount => Volatile.Read(ref evtCount);

        /// <summary>
        /// Reset calls resetState without checking disposed, unlike Dispose.
        /// </summary>
        public void Reset() => resetState();

        public void NotifyScanElapsed(long elapsedNs, long allocatedBytesDelta)
        {
            // A period of zero or less turns the overrun check off; e.g. with a period of
            // 1,000,000 ns, an elapsed 1,200,000 ns sets the flag, while exactly 1,000,000 does
            // not. This method only ever sets these flags to 1 and never clears them.
            if (plan.scanPeriodNs > 0L && elapsedNs > plan.scanPeriodNs)
                scanOverrunFlag = 1;
            if (allocatedBytesDelta > 0L)
                rtAllocViolationFlag = 1;
        }

        public bool EnqueueCommand(long cmdCode) => enqueueRaw(cmdCode);

        public bool EnqueueLatchResume(int workIdx, int blockGen)
        {
            if (workIdx < 0 || workIdx >= wCount) return false;
            // Packs the request into one long: bit 61 set as the tag, the work index masked to 28
            // bits in bits 32 to 59, and blockGen in the low 32 bits. The uint cast zero-extends
            // blockGen so a negative value cannot spill into the upper bits. E.g. workIdx 5,
            // blockGen 3 gives 0x2000000500000003.
            return enqueueRaw(0x2000000000000000L | ((workIdx & 0x0FFFFFFFL) << 32) | (uint)blockGen);
        }

        public bool TryDequeueEvent(ref long evtCode)
        {
            // The count is checked first, so an empty ring reports false with evtCode set to 0 and
            // leaves the head untouched.
            int cnt = Volatile.Read(ref evtCount);
            if (cnt <= 0) { evtCode = 0L; return false; }
            int head = Volatile.Read(ref evtHead);
            evtCode = Volatile.Read(ref evtRing[head]);
            // Masking with 127 wraps the head after slot 127 back to 0, e.g. head 127 becomes 0
            // and head 4 becomes 5.
            Volatile.Write(ref evtHead, (head + 1) & 127);
            // The count drops only after the entry is read and the head moved, so the slot is
            // counted as free only once its value has been taken.
            Interlocked.Decrement(ref evtCount);
            return true;
        }

        public bool IsDisposed => Volatile.Read(ref disposed) != 0;

        public void Dispose()
        {
            // Exchange returns the old value, so only the first call, which sees 0, runs
            // resetState; every later call sees 1 and does nothing.
            if (Interlocked.Exchange(ref disposed, 1) == 0) resetState();
        }

        // ---- Readers ----
        public byte ReadPhase(int workIdx) => Volatile.Read(ref curBuf) == 0 ? phaseBuf0[workIdx] : phaseBuf1[workIdx];
        public byte ReadOutput(int workIdx) => Volatile.Read(ref curBuf) == 0 ? outputBuf0[workIdx] : outputBuf1[workIdx];
        public int ReadToken(int workIdx) => Volatile.Read(ref curBuf) == 0 ? tokenBuf0[workIdx] : tokenBuf1[workIdx];
        public long ReadElapsedNs(int workIdx) => Volatile.Read(ref curBuf) == 0 ? elapsedBuf0[workIdx] : elapsedBuf1[workIdx];
        public byte ReadLatchResumeReq(int workIdx) => Volatile.Read(ref curBuf) == 0 ? latchReqBuf0[workIdx] : latchReqBuf1[workIdx];
        public int ReadBlockGen(int workIdx) => Volatile.Read(ref curBuf) == 0 ? blockGenBuf0[workIdx] : blockGenBuf1[workIdx];
        public long ReadEligibleSinceScan(int workIdx) => Volatile.Read(ref curBuf) == 0 ? eligScanBuf0[workIdx] : eligScanBuf1[workIdx];
        public byte ReadPulseExpired(int workIdx) => Volatile.Read(ref curBuf) == 0 ? pulseExpBuf0[workIdx] : pulseExpBuf1[workIdx];
        public byte ReadTailActive(int workIdx) => Volatile.Read(ref curBuf) == 0 ? tailActBuf0[workIdx] : tailActBuf1[workIdx];
        /// <summary>
        /// The call count is the length of the plan's caller index array, and callSlot for the two
        /// call readers is expected to be below it.
        /// </summary>
        public int CallCount => plan.callCallerIdx.Length;
        public byte ReadCallPhase(int callSlot) => callPhaseBuf[callSlot];
        public int ReadCallTargetExecId(int callSlot) => callTgtExecBuf[callSlot];
    }
}
