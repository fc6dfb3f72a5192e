/*
 * Exposes the scenes as a non-null observable collection of GameObject instances, so callers can
 * watch it for changes.
 */
#region >> Using directives.

using CSLib.Net.Annotations;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Hierarchy;

#endregion

namespace CYVEREX.Framework
{
	public interface ISceneManager
	{
		[NotNull]
		ObservableCollection<GameObject> Scenes
		{ get; }
	}
}
