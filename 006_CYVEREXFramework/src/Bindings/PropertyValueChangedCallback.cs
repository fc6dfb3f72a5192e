/*
 * Callback signature that receives a typed value before and after a change.
 */
namespace CYVEREX.Framework.Bindings
{
	public delegate void PropertyValueChangedCallback<TValue>(TValue oldValue, TValue newValue);
}
