/*
 * Bundles the host's shared virtual-session state into small objects whose Invoke methods take an
 * HttpContext and pass it, with the stored state, to a static HostWorkbench method. The classes
 * come in pairs with identical bodies. The pairs differ only in which static method they call and
 * whether they also carry repoRoot and virtualIdleTtl. The dictionaries and lists are held by
 * reference, so every object built from the same collections reads and changes one shared set of
 * sessions and receipts. SessionCommandValidator turns an HMI command check into an F# option of
 * its error, and RootBuildInfo pairs a repository root with an optional build commit.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Microsoft.AspNetCore.Http;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;

namespace Melronor.Host
{
    public static partial class HostWorkbench
    {
        internal sealed partial class RootedSessionRequestHandler
        {
            /// <summary>
            /// Stores all seven arguments for Invoke. The dictionaries and lists are reference
            /// types, so later changes made through any other holder of them are seen here too.
            /// virtualIdleTtl is a TimeSpan, a value type, so it is copied and stays fixed once the
            /// object is built.
            /// </summary>
            public RootedSessionRequestHandler(string repoRoot, TimeSpan virtualIdleTtl, object virtualGate,
                Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder,
                Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts,
                List<string> virtualReceiptOrder)
            {
                this.repoRoot = repoRoot;
                this.virtualIdleTtl = virtualIdleTtl;
                this.virtualGate = virtualGate;
                this.virtualSessions = virtualSessions;
                this.virtualOrder = virtualOrder;
                this.virtualReceipts = virtualReceipts;
                this.virtualReceiptOrder = virtualReceiptOrder;
            }

            /// <summary>
            /// Passes the stored state to HostWorkbench.ihx in constructor order, with ctx last.
            /// The returned Task is handed back unchanged, so awaiting this call awaits ihx itself.
            /// </summary>
            internal Task Invoke(HttpContext ctx)
            {
                return HostWorkbench.ihx(repoRoot, virtualIdleTtl, virtualGate, virtualSessions, virtualOrder,
                    virtualReceipts, virtualReceiptOrder, ctx);
            }
        }

        /// <summary>
        /// Same fields, constructor and Invoke as RootedSessionRequestHandler, ending in the same
        /// ihx call. The two types share no code, so an edit to one is not picked up by the other.
        /// </summary>
        internal sealed class RootedSessionRequestWrapper
        {
            /// <summary>
            /// The only string state in the rooted pair; the Ttl, Idle, Receipt and Gate classes
            /// carry no repository root.
            /// </summary>
            public string repoRoot;
            public TimeSpan virtualIdleTtl;
            /// <summary>
            /// Typed as plain object and only passed along; nothing in these classes reads or locks
            /// it itself.
            /// </summary>
            public object virtualGate;
            public Dictionary<string, VirtualSessionEntry> virtualSessions;
            public List<string> virtualOrder;
            /// <summary>
            /// Maps a string key to a pair of an optional string and a JSON object. The first item
            /// is an F# option, so a null there means None.
            /// </summary>
            public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
            /// <summary>
            /// Travels beside the receipt dictionary, as virtualOrder travels beside
            /// virtualSessions. Both are handed over separately, and nothing in these classes keeps
            /// a list in step with its dictionary.
            /// </summary>
            public List<string> virtualReceiptOrder;

            public RootedSessionRequestWrapper(string repoRoot, TimeSpan virtualIdleTtl, object virtualGate,
                Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder,
                Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts,
                List<string> virtualReceiptOrder)
            {
                this.repoRoot = repoRoot;
                this.virtualIdleTtl = virtualIdleTtl;
                this.virtualGate = virtualGate;
                this.virtualSessions = virtualSessions;
                this.virtualOrder = virtualOrder;
                this.virtualReceipts = virtualReceipts;
                this.virtualReceiptOrder = virtualReceiptOrder;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return HostWorkbench.ihx(repoRoot, virtualIdleTtl, virtualGate, virtualSessions, virtualOrder,
                    virtualReceipts, virtualReceiptOrder, ctx);
            }
        }

        /// <summary>
        /// Carries the same session state minus repoRoot and forwards to WriteVirtualRunStatus
        /// instead of ihx. The Idle and Receipt pairs below have these same six fields and differ
        /// only in their target method.
        /// </summary>
        internal sealed class TtlSessionRequestHandler
        {
            public TimeSpan virtualIdleTtl;
            public object virtualGate;
            public Dictionary<string, VirtualSessionEntry> virtualSessions;
            public List<string> virtualOrder;
            public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
            public List<string> virtualReceiptOrder;

            public TtlSessionRequestHandler(TimeSpan virtualIdleTtl, object virtualGate,
                Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder,
                Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts,
                List<string> virtualReceiptOrder)
            {
                this.virtualIdleTtl = virtualIdleTtl;
                this.virtualGate = virtualGate;
                this.virtualSessions = virtualSessions;
                this.virtualOrder = virtualOrder;
                this.virtualReceipts = virtualReceipts;
                this.virtualReceiptOrder = virtualReceiptOrder;
            }

            /// <summary>
            /// delegateArg0 is the incoming HttpContext and goes last in the call, after the six
            /// stored values.
            /// </summary>
            internal Task Invoke(HttpContext delegateArg0)
            {
                return HostWorkbench.WriteVirtualRunStatus(virtualIdleTtl, virtualGate, virtualSessions, virtualOrder,
                    virtualReceipts, virtualReceiptOrder, delegateArg0);
            }
        }

        /// <summary>
        /// Twin of TtlSessionRequestHandler with an identical body, also ending in
        /// WriteVirtualRunStatus.
        /// </summary>
        internal sealed class TtlSessionRequestWrapper
        {
            public TimeSpan virtualIdleTtl;
            public object virtualGate;
            public Dictionary<string, VirtualSessionEntry> virtualSessions;
            public List<string> virtualOrder;
            public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
            public List<string> virtualReceiptOrder;

            public TtlSessionRequestWrapper(TimeSpan virtualIdleTtl, object virtualGate,
                Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder,
                Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts,
                List<string> virtualReceiptOrder)
            {
                this.virtualIdleTtl = virtualIdleTtl;
                this.virtualGate = virtualGate;
                this.virtualSessions = virtualSessions;
                this.virtualOrder = virtualOrder;
                this.virtualReceipts = virtualReceipts;
                this.virtualReceiptOrder = virtualReceiptOrder;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                return HostWorkbench.WriteVirtualRunStatus(virtualIdleTtl, virtualGate, virtualSessions, virtualOrder,
                    virtualReceipts, virtualReceiptOrder, delegateArg0);
            }
        }

        /// <summary>
        /// An F# function value from a command string to an optional pair of strings, bound to one
        /// RealControlSession so F# code can call it like any other function.
        /// </summary>
        internal sealed class SessionCommandValidator : FSharpFunc<string, FSharpOption<Tuple<string, string>>>
        {
            public DsRealControlRuntime.RealControlSession session;

            internal SessionCommandValidator(DsRealControlRuntime.RealControlSession session)
            {
                this.session = session;
            }

            /// <summary>
            /// Inverts the session's validation Result into an option. An Error becomes Some of its
            /// string pair, while an Ok gives None and its string is dropped. For example, if
            /// ValidateHmiCommand returns Error((a, b)), the caller gets Some((a, b)); an accepted
            /// command yields None.
            /// </summary>
            public override FSharpOption<Tuple<string, string>> Invoke(string command)
            {
                // Validates against whatever session the public field holds at call time, so
                // replacing the field changes what later calls check against.
                FSharpResult<string, Tuple<string, string>> result = session.ValidateHmiCommand(command);
                if (result.IsError)
                {
                    return FSharpOption<Tuple<string, string>>.Some(result.ErrorValue);
                }

                // null is the runtime form of FSharpOption None. F# callers see None, while C#
                // callers must test for null before using the result.
                return null;
            }
        }

        /// <summary>
        /// Same six fields as the Ttl pair, but Invoke forwards to HostWorkbench.ihz.
        /// </summary>
        internal sealed class IdleSessionRequestHandler
        {
            public TimeSpan virtualIdleTtl;
            public object virtualGate;
            public Dictionary<string, VirtualSessionEntry> virtualSessions;
            public List<string> virtualOrder;
            public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
            public List<string> virtualReceiptOrder;

            public IdleSessionRequestHandler(TimeSpan virtualIdleTtl, object virtualGate,
                Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder,
                Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts,
                List<string> virtualReceiptOrder)
            {
                this.virtualIdleTtl = virtualIdleTtl;
                this.virtualGate = virtualGate;
                this.virtualSessions = virtualSessions;
                this.virtualOrder = virtualOrder;
                this.virtualReceipts = virtualReceipts;
                this.virtualReceiptOrder = virtualReceiptOrder;
            }

            /// <summary>
            /// Stored values first, in constructor order, then ctx; the Task from ihz is returned
            /// as is.
            /// </summary>
            internal Task Invoke(HttpContext ctx)
            {
                return HostWorkbench.ihz(virtualIdleTtl, virtualGate, virtualSessions, virtualOrder,
                    virtualReceipts, virtualReceiptOrder, ctx);
            }
        }

        /// <summary>
        /// Twin of IdleSessionRequestHandler, also forwarding to ihz.
        /// </summary>
        internal sealed class IdleSessionRequestWrapper
        {
            public TimeSpan virtualIdleTtl;
            public object virtualGate;
            public Dictionary<string, VirtualSessionEntry> virtualSessions;
            public List<string> virtualOrder;
            public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
            public List<string> virtualReceiptOrder;

            public IdleSessionRequestWrapper(TimeSpan virtualIdleTtl, object virtualGate,
                Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder,
                Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts,
                List<string> virtualReceiptOrder)
            {
                this.virtualIdleTtl = virtualIdleTtl;
                this.virtualGate = virtualGate;
                this.virtualSessions = virtualSessions;
                this.virtualOrder = virtualOrder;
                this.virtualReceipts = virtualReceipts;
                this.virtualReceiptOrder = virtualReceiptOrder;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return HostWorkbench.ihz(virtualIdleTtl, virtualGate, virtualSessions, virtualOrder,
                    virtualReceipts, virtualReceiptOrder, ctx);
            }
        }

        /// <summary>
        /// Same six fields again, with Invoke forwarding to HostWorkbench.iia.
        /// </summary>
        internal sealed class ReceiptRequestHandler
        {
            public TimeSpan virtualIdleTtl;
            public object virtualGate;
            public Dictionary<string, VirtualSessionEntry> virtualSessions;
            public List<string> virtualOrder;
            public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
            public List<string> virtualReceiptOrder;

            public ReceiptRequestHandler(TimeSpan virtualIdleTtl, object virtualGate,
                Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder,
                Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts,
                List<string> virtualReceiptOrder)
            {
                this.virtualIdleTtl = virtualIdleTtl;
                this.virtualGate = virtualGate;
                this.virtualSessions = virtualSessions;
                this.virtualOrder = virtualOrder;
                this.virtualReceipts = virtualReceipts;
                this.virtualReceiptOrder = virtualReceiptOrder;
            }

            /// <summary>
            /// Passes the six stored values and then ctx to iia, returning its Task unchanged.
            /// </summary>
            internal Task Invoke(HttpContext ctx)
            {
                return HostWorkbench.iia(virtualIdleTtl, virtualGate, virtualSessions, virtualOrder,
                    virtualReceipts, virtualReceiptOrder, ctx);
            }
        }

        /// <summary>
        /// Twin of ReceiptRequestHandler, also forwarding to iia.
        /// </summary>
        internal sealed class ReceiptRequestWrapper
        {
            public TimeSpan virtualIdleTtl;
            public object virtualGate;
            public Dictionary<string, VirtualSessionEntry> virtualSessions;
            public List<string> virtualOrder;
            public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
            public List<string> virtualReceiptOrder;

            public ReceiptRequestWrapper(TimeSpan virtualIdleTtl, object virtualGate,
                Dictionary<string, VirtualSessionEntry> virtualSessions, List<string> virtualOrder,
                Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts,
                List<string> virtualReceiptOrder)
            {
                this.virtualIdleTtl = virtualIdleTtl;
                this.virtualGate = virtualGate;
                this.virtualSessions = virtualSessions;
                this.virtualOrder = virtualOrder;
                this.virtualReceipts = virtualReceipts;
                this.virtualReceiptOrder = virtualReceiptOrder;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return HostWorkbench.iia(virtualIdleTtl, virtualGate, virtualSessions, virtualOrder,
                    virtualReceipts, virtualReceiptOrder, ctx);
            }
        }

        /// <summary>
        /// Drops both repoRoot and virtualIdleTtl, keeping only the gate and the four collections,
        /// so iic receives no idle TTL from this object.
        /// </summary>
        internal sealed class GateRequestHandler
        {
            public object virtualGate;
            public Dictionary<string, VirtualSessionEntry> virtualSessions;
            public List<string> virtualOrder;
            public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
            public List<string> virtualReceiptOrder;

            public GateRequestHandler(object virtualGate, Dictionary<string, VirtualSessionEntry> virtualSessions,
                List<string> virtualOrder, Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts,
                List<string> virtualReceiptOrder)
            {
                this.virtualGate = virtualGate;
                this.virtualSessions = virtualSessions;
                this.virtualOrder = virtualOrder;
                this.virtualReceipts = virtualReceipts;
                this.virtualReceiptOrder = virtualReceiptOrder;
            }

            /// <summary>
            /// Passes the gate, the four collections and then ctx to HostWorkbench.iic, returning
            /// its Task unchanged.
            /// </summary>
            internal Task Invoke(HttpContext ctx)
            {
                return HostWorkbench.iic(virtualGate, virtualSessions, virtualOrder, virtualReceipts,
                    virtualReceiptOrder, ctx);
            }
        }

        /// <summary>
        /// Twin of GateRequestHandler, also forwarding to iic with the same five stored values.
        /// </summary>
        internal sealed class GateRequestWrapper
        {
            public object virtualGate;
            public Dictionary<string, VirtualSessionEntry> virtualSessions;
            public List<string> virtualOrder;
            public Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts;
            public List<string> virtualReceiptOrder;

            public GateRequestWrapper(object virtualGate, Dictionary<string, VirtualSessionEntry> virtualSessions,
                List<string> virtualOrder, Dictionary<string, Tuple<FSharpOption<string>, JsonObject>> virtualReceipts,
                List<string> virtualReceiptOrder)
            {
                this.virtualGate = virtualGate;
                this.virtualSessions = virtualSessions;
                this.virtualOrder = virtualOrder;
                this.virtualReceipts = virtualReceipts;
                this.virtualReceiptOrder = virtualReceiptOrder;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return HostWorkbench.iic(virtualGate, virtualSessions, virtualOrder, virtualReceipts,
                    virtualReceiptOrder, ctx);
            }
        }

        internal sealed partial class RootBuildInfo
        {
            /// <summary>
            /// Pairs the repository root with an optional build commit in public fields. Both are
            /// set only by the constructor below and can be reassigned by any holder.
            /// </summary>
            public string repoRoot;
            /// <summary>
            /// F# option: null means no commit is known, and Some carries its string, so read Value
            /// only after a null check.
            /// </summary>
            public FSharpOption<string> buildCommit;

            public RootBuildInfo(string repoRoot, FSharpOption<string> buildCommit)
            {
                this.repoRoot = repoRoot;
                this.buildCommit = buildCommit;
            }
        }
    }
}
