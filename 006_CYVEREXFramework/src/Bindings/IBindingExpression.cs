#region >> Using directives.

using CSLib.Net.Annotations;

#endregion

namespace CYVEREX.Framework.Bindings
{
	/// <summary>
	/// Provides access to a <see cref="Binding{TValue}"/> that has placed a value
	/// into a <see cref="CYVEREX.Framework.Bindings.DependencyProperty"/> target.
	/// </summary>
	public interface IBindingExpression {
		/// <summary>
		/// Gets the current state of the <see cref="CYVEREX.Framework.Bindings.BindingExpression{TValue}"/>.
		/// </summary>
		BindingStatus Status
		{ get; }

		/// <summary>
		/// Gets the <see cref="CYVEREX.Framework.Bindings.DependencyProperty"/> that receives the
		/// value whenever the binding is evaluated.
		/// </summary>
		[NotNull]
		DependencyProperty TargetProperty
		{ get; }

		/// <summary>
		/// Gets the <see cref="DependencyProperty"/> from which this BindingExpression
		/// evaluates bound values.
		/// </summary>
		[NotNull]
		DependencyProperty SourceProperty
		{ get; }

		/// <summary>
		/// Clears this <see cref="IBindingExpression"/>.
		/// </summary>
		void ClearBinding();
	}
}
