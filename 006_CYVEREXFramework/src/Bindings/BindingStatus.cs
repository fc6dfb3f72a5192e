/*
 * Lists the lifecycle states a binding expression can report.
 */
namespace CYVEREX.Framework.Bindings
{
	public enum BindingStatus
	{
		Active,
		Inactive,
		Detached
	}
}
