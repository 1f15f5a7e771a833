using System;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Core;
using Unit = Microsoft.FSharp.Core.Unit;

namespace PlantFeatures
{
    /// <summary>Request and admission closures of OperatorSession that the other pieces leave out.</summary>
    internal static partial class ApiRequestFilters
    {
        /// <summary>A live (running or held) request of the api.</summary>
        [Serializable]
        internal sealed class LiveRequestMatch : FSharpFunc<OperatorRequest, bool>
        {
            public OperatorSession @this;
            public HmiApiBinding api;

            internal LiveRequestMatch(OperatorSession @this, HmiApiBinding api)
            {
                this.@this = @this;
                this.api = api;
            }

            public override bool Invoke(OperatorRequest request)
            {
                return string.Equals(request.apiField.ApiId, api.ApiId) && this.@this.live(request);
            }
        }

        /// <summary>A request of the api waiting in the queue.</summary>
        [Serializable]
        internal sealed class QueuedApiMatch : FSharpFunc<OperatorRequest, bool>
        {
            public HmiApiBinding api;

            internal QueuedApiMatch(HmiApiBinding api)
            {
                this.api = api;
            }

            public override bool Invoke(OperatorRequest request)
            {
                return string.Equals(request.apiField.ApiId, api.ApiId) && string.Equals(request.StatusField, "QUEUED");
            }
        }

        /// <summary>A passive api named by its id or its display name.</summary>
        [Serializable]
        internal sealed class PassiveApiIdOrNameMatch : FSharpFunc<HmiPassiveApi, bool>
        {
            public string apiName;

            internal PassiveApiIdOrNameMatch(string apiName)
            {
                this.apiName = apiName;
            }

            public override bool Invoke(HmiPassiveApi passive)
            {
                return string.Equals(passive.ApiId, apiName) || string.Equals(passive.Name, apiName);
            }
        }

        /// <summary>Refuses a manual api while its device is busy (apis of one device never fly together).</summary>
        [Serializable]
        internal sealed class DeviceBusyCheck : FSharpFunc<Unit, FSharpOption<Tuple<string, string>>>
        {
            public OperatorSession @this;
            public HmiApiBinding api;

            internal DeviceBusyCheck(OperatorSession @this, HmiApiBinding api)
            {
                this.@this = @this;
                this.api = api;
            }

            public override FSharpOption<Tuple<string, string>> Invoke(Unit unit)
            {
                if (this.@this.deviceBusy(api))
                    return FSharpOption<Tuple<string, string>>.Some(Tuple.Create("BUSY", api.Device + " is busy"));
                return null;
            }
        }

        /// <summary>Refuses while the model hold is set.</summary>
        [Serializable]
        internal sealed class HoldPermitCheck : FSharpFunc<Unit, FSharpOption<Tuple<string, string>>>
        {
            public OperatorSession @this;

            internal HoldPermitCheck(OperatorSession @this)
            {
                this.@this = @this;
            }

            public override FSharpOption<Tuple<string, string>> Invoke(Unit unit)
            {
                if (this.@this.holdPermit)
                    return FSharpOption<Tuple<string, string>>.Some(Tuple.Create("HELD", "Release the model hold first."));
                return null;
            }
        }
    }
}
