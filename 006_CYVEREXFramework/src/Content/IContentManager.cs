#region >> Using directives.

using System;
using CSLib.Net.Annotations;

#endregion

namespace CYVEREX.Framework.Content
{
	public interface IContentManager : IDisposable
	{
		/// <summary>
		/// Gets a path relative to the project where all content is found.
		/// </summary>
		[CanBeNull]
		string RootDirectory
		{ get; }

		[NotNull]
		TAsset Load<TAsset>([NotNull] string assetName);

		/// <summary>
		/// Releases a single asset by name, whereas Unload drops everything this manager holds.
		/// </summary>
		void Release([NotNull] string assetName);

		/// <summary>
		/// Unloads all the content managed by this <see cref="IContentManager"/> object.
		/// </summary>
		void Unload();
	}
}
