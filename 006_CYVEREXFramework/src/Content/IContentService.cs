/*
 * Loads a named asset as a reference type T, which is annotated as never null.
 */
#region >> Using directives.

using CSLib.Net.Annotations;

#endregion

namespace CYVEREX.Framework.Content
{
	public interface IContentService
	{
		[NotNull]
		T Load<T>([NotNull] string assetName) where T : class;
	}
}
