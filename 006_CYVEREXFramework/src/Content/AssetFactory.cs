/*
 * Abstract base that pairs an asset Type with a method building an instance from an asset name.
 */
#region >> Using directives.

using System;
using CSLib.Net.Annotations;

#endregion

namespace CYVEREX.Framework.Content
{
	public abstract class AssetFactory
	{
		[NotNull]
		public abstract Type AssetType
		{ get; }

		[NotNull]
		protected internal abstract object CreateAsset([NotNull] string assetName);
	}
}
