using System;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        public static WorkDecl renumberWork(int idx, WorkDecl uw)
        {
            // Builds a new WorkDecl rather than mutating uw, so the caller's instance keeps its
            // old position; only the third argument changes.
            return new WorkDecl(
                uw.cjs, uw.cjt, idx, uw.cjv, uw.cjw, uw.cjx, uw.cjy, uw.cjz, uw.cka, uw.ckb,
                uw.ckc, uw.ckd, uw.cke, uw.ckf, uw.ckg, uw.ckh, uw.cki, uw.ckj, uw.ckk, uw.ckl, uw.ckm
            );
        }

        /// <summary>
        /// Body is identical to renumberWork: idx is stored as given, with no offset applied.
        /// </summary>
        public static WorkDecl renumberWorkFromZero(int idx, WorkDecl uw)
        {
            return new WorkDecl(
                uw.cjs, uw.cjt, idx, uw.cjv, uw.cjw, uw.cjx, uw.cjy, uw.cjz, uw.cka, uw.ckb,
                uw.ckc, uw.ckd, uw.cke, uw.ckf, uw.ckg, uw.ckh, uw.cki, uw.ckj, uw.ckk, uw.ckl, uw.ckm
            );
        }

        public static string pickThird(Tuple<string, string, string> triple)
        {
            return triple.Item3;
        }

        public static Tuple<string, string> pickFirstAndThird(Tuple<string, string, string> triple)
        {
            // Item2 is dropped; null parts pass through unchanged.
            return new Tuple<string, string>(triple.Item1, triple.Item3);
        }
    }
}
