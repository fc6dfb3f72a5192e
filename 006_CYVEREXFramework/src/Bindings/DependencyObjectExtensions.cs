/*
 * Adds SetBinding overloads that send a source property through a converter. The converter's
 * InputValueProperty is bound to the source, and the target is bound to the converter's
 * OutputValueProperty, so a value passes in two hops. A plain function is wrapped in a one-way
 * LambdaConverter.
 */
namespace CYVEREX.Framework.Bindings
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using CSLib.Net.Annotations;
	using CSLib.Net.Diagnostics;
	using NotNullAttribute = CSLib.Net.Annotations.NotNullAttribute;




	[UsedImplicitly(
		ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature,
		ImplicitUseTargetFlags.WithMembers)]
	public static class DependencyObjectExtensions
	{
		[NotNull]
		public static BindingExpression<TOutputValue> SetBinding<TInputValue, TOutputValue>(
			[NotNull] this DependencyObject target,
			[NotNull] DependencyProperty<TOutputValue> dependencyProperty,
			[NotNull] DependencyObject source,
			[NotNull] DependencyProperty<TInputValue> sourceProperty,
			[NotNull] ValueConverterBase<TInputValue, TOutputValue> converter)
		{
			// The mode comes from the converter; for example, a LambdaConverter built with only a
			// forward function reports OneWay.
			return target.SetBinding(
				dependencyProperty,
				source,
				sourceProperty,
				converter,
				converter.BindingMode);
		}


		[NotNull]
		public static BindingExpression<TOutputValue> SetBinding<TInputValue, TOutputValue>(
			[NotNull] this DependencyObject target,
			[NotNull] DependencyProperty<TOutputValue> dependencyProperty,
			[NotNull] DependencyObject source,
			[NotNull] DependencyProperty<TInputValue> sourceProperty,
			[NotNull] ValueConverterBase<TInputValue, TOutputValue> converter,
			BindingMode bindingMode)
		{
			Validate.ArgumentNotNull(target, nameof(target));
			Validate.ArgumentNotNull(dependencyProperty, nameof(dependencyProperty));
			Validate.ArgumentNotNull(source, nameof(source));
			Validate.ArgumentNotNull(sourceProperty, nameof(sourceProperty));
			Validate.ArgumentNotNull(converter, nameof(converter));


			// The input side is bound only if it is still unbound, so a converter shared by
			// several targets is wired to its source once; on later calls the given source and
			// sourceProperty are ignored.
			if (converter.GetBinding(ValueConverterBase<TInputValue, TOutputValue>.InputValueProperty) == null)
			{
				converter.SetBinding(
					ValueConverterBase<TInputValue, TOutputValue>.InputValueProperty,
					source,
					sourceProperty,
					bindingMode);
			}


			// The target is bound to the converter's output with the same mode used for the input
			// side.
			return target.SetBinding(
				dependencyProperty,
				converter,
				ValueConverterBase<TInputValue, TOutputValue>.OutputValueProperty,
				bindingMode);
		}


		[NotNull]
		[SuppressMessage(
			"Microsoft.Reliability",
			"CA2000:Dispose objects before losing scope",
			Justification = "As designed.")]
		public static BindingExpression<TOutputValue> SetBinding<TInputValue, TOutputValue>(
			[NotNull] this DependencyObject target,
			[NotNull] DependencyProperty<TOutputValue> dependencyProperty,
			[NotNull] DependencyObject source,
			[NotNull] DependencyProperty<TInputValue> sourceProperty,
			[NotNull] Func<TInputValue, TOutputValue> convertFunction)
		{
			// Output values are compared with the target property's own equality comparer. There
			// is no convert-back function, and the converter is built to unbind automatically, so
			// no caller keeps or disposes it.
			LambdaConverter<TInputValue, TOutputValue> converter = new LambdaConverter<TInputValue, TOutputValue>(
				convertFunction,
				null,
				dependencyProperty.GetMetadata(target).EqualityComparer,
				true);


			// Forced to OneWay because the converter has no way to convert back.
			return SetBinding(
				target,
				dependencyProperty,
				source,
				sourceProperty,
				converter,
				BindingMode.OneWay);
		}
	}
}
