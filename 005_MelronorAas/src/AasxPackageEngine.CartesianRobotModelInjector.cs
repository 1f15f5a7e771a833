using System;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// <summary>
        /// The studio-save hook that AasSharedData installs (postProcessStudioSavePackageHook).
        /// The files hold no model content or selection rule for this hook, so it hands the lean
        /// save result on unchanged: bytes, hash, profile and counts stay as the core build made
        /// them.
        /// </summary>
        [Serializable]
        internal sealed class CartesianRobotModelInjector : FSharpFunc<StudioAasxSaveResult, StudioAasxSaveResult>
        {
            internal static readonly CartesianRobotModelInjector Instance = new CartesianRobotModelInjector();

            internal CartesianRobotModelInjector()
            {
            }

            public override StudioAasxSaveResult Invoke(StudioAasxSaveResult saved)
            {
                return saved;
            }
        }
    }
}
