/*
 * Describes a binding's configuration: its mode, a source object that may be null, and a source
 * property annotated as non-null.
 */
#region >> Using directives.

using CSLib.Net.Annotations;

#endregion

namespace CYVEREX.Framework.Bindings
{
	[UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature, ImplicitUseTargetFlags.WithMembers)]
	public interface IBinding
	{
		BindingMode Mode
		{ get; }

		[CanBeNull]
		DependencyObject Source
		{ get; }

		[NotNull]
		DependencyProperty SourceProperty
		{ get; }
	}
}
