/*
 * Holds two predicates: one matches a ProductDecl by a captured name, the other selects API
 * references whose role is the observe role.
 */
using System;
using System.Buffers;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Core;

using Operators = Microsoft.FSharp.Core.Operators;

namespace Melronor.Core
{
	public static partial class CoreEngine
	{
		[Serializable]
		internal sealed class bwx : FSharpFunc<ProductDecl, bool>
		{
			public string name;
			[System.Diagnostics.DebuggerNonUserCode]
			internal bwx(string name)
			{
				this.name = name;
			}
			/// <summary>
			/// Ordinal, case-sensitive match of Name against the captured name. Two nulls compare
			/// equal, so a null captured name matches products with no Name.
			/// </summary>
			public override bool Invoke(ProductDecl product)
			{
				return string.Equals(product.Name, this.name);
			}
		}
		[Serializable]
		internal sealed class bwy : FSharpFunc<ApiReferenceOrigin, bool>
		{
			[System.Diagnostics.DebuggerNonUserCode]
			internal bwy()
			{
			}
			/// <summary>
			/// Uses F# generic equality against ApiObserveRole. The predicate is stateless, so it
			/// is shared through ekt.
			/// </summary>
			public override bool Invoke(ApiReferenceOrigin reference)
			{
				ApiReferenceRole x = reference.Role;
				ApiReferenceRole y = ApiReferenceRole.ApiObserveRole;
				return x.Equals(y, LanguagePrimitives.GenericEqualityComparer);
			}
			internal static readonly CoreEngine.bwy ekt = new CoreEngine.bwy();
		}
	}
}
