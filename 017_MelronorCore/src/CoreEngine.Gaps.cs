using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    // Members that the Core files call and that no file held; written from their callers.
    public static partial class CoreEngine
    {
        /// <summary>
        /// Stable 128-bit UID for an element: the first 16 bytes of SHA-256 over "kind:qualifiedName",
        /// as 32 lowercase hex digits (the form ensureValidUid128 accepts).
        /// </summary>
        public static string computeUid(string kind, string qualifiedName)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(string.Concat(kind, ":", qualifiedName)));
            return Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
        }

        /// <summary>A DS2 source token as a guard-expression token, keeping its text and span.</summary>
        internal static GuardExpressions.Token expressionToken(Tok tok)
        {
            return new GuardExpressions.Token(tok.Kind, tok.Val, tok.Line, tok.Column, tok.EndLine, tok.EndColumn);
        }

        /// <summary>Record part of TokenFieldSummary: a token field, its scalar type and the products
        /// that declare or exclude it. Equality and ordering live in CoreEngine.WorkProductRecords.cs.</summary>
        public sealed partial class TokenFieldSummary
        {
            internal string eel;
            internal string eem;
            internal FSharpList<string> een;
            internal FSharpList<string> eeo;

            public TokenFieldSummary(string name, string position, FSharpList<string> diagnosticType, FSharpList<string> initializers)
            {
                eel = name;
                eem = position;
                een = diagnosticType;
                eeo = initializers;
            }

            public string name => eel;
            public string position => eem;
            public FSharpList<string> diagnosticType => een;
            public FSharpList<string> initializers => eeo;
        }

        /// <summary>A product and its fields, as WorkProductTopology lists them.</summary>
        [Serializable]
        public sealed class ProductSummary
        {
            public ProductSummary(string name, FSharpList<ProductFieldSummary> fields)
            {
                this.name = name;
                this.fields = fields;
            }

            public string name { get; }
            public FSharpList<ProductFieldSummary> fields { get; }
        }

        /// <summary>One field of a ProductSummary.</summary>
        [Serializable]
        public sealed class ProductFieldSummary
        {
            public ProductFieldSummary(string name, string typeName, bool repeated, FSharpOption<string> appliedTypeReference)
            {
                this.name = name;
                this.typeName = typeName;
                this.repeated = repeated;
                this.appliedTypeReference = appliedTypeReference;
            }

            public string name { get; }
            public string typeName { get; }
            public bool repeated { get; }
            public FSharpOption<string> appliedTypeReference { get; }
        }
    }
}
