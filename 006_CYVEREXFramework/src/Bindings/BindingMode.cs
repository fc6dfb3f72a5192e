/*
 * Lists how a binding carries values between a source and a target.
 */
namespace CYVEREX.Framework.Bindings
{
	public enum BindingMode
	{
		OneWay,
		OneWayToSource,
		TwoWay,
		Default
	}
}
