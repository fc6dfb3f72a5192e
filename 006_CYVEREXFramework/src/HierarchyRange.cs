/*
 * Scopes a hierarchy operation; Single and Down alias Self and SelfAndDescendants, and Parents
 * equals 3.
 */
namespace CYVEREX.Framework
{
	public enum HierarchyRange
	{
		Self,
		SelfAndChildren,
		SelfAndDescendants,
		Single = Self,
		Down = SelfAndDescendants,
		Parents
	}
}
