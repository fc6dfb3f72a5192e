/*
 * Wraps delegates as a value converter. Each change to the input passes through the convert
 * function into OutputValue, and each change to the output passes through the convert-back
 * function into InputValue. The binding mode follows from which delegates were given; a missing
 * delegate is replaced by one that throws NotSupportedException.
 */
namespace CYVEREX.Framework.Bindings
{
	using System;
	using CSLib.Net.Annotations;




	public class LambdaConverter<TInputValue, TOutputValue>:
		ValueConverterBase<TInputValue, TOutputValue>
	{
		private readonly BindingMode bindingMode;


		private Func<TOutputValue, TInputValue> convertBackFunction;


		private Func<TInputValue, TOutputValue> convertFunction;




		/// <summary>
		/// A converter made for one binding: it goes away with its last binding.
		/// </summary>
		public LambdaConverter([CanBeNull] Func<TInputValue, TOutputValue> convertFunction)
			: this(convertFunction, null, null, true)
		{
		}


		public LambdaConverter(
			[CanBeNull] Func<TInputValue, TOutputValue> convertFunction,
			[CanBeNull] Func<TOutputValue, TInputValue> convertBackFunction)
			: this(convertFunction, convertBackFunction, null, true)
		{
		}


		public LambdaConverter(
			[CanBeNull] Func<TInputValue, TOutputValue> convertFunction,
			[CanBeNull] Func<TOutputValue, TInputValue> convertBackFunction,
			[CanBeNull] Func<TOutputValue, TOutputValue, bool> outputValueEqualityComparer,
			bool unbindAutomatically):
			base(outputValueEqualityComparer, unbindAutomatically)
		{
			// Both delegates give TwoWay, only convert-back gives OneWayToSource, and only a
			// forward function gives OneWay; with neither, the result is OneWayToSource.
			if (convertFunction != null && convertBackFunction != null)
			{
				this.bindingMode = BindingMode.TwoWay;
			}
			else if (convertFunction == null)
			{
				this.bindingMode = BindingMode.OneWayToSource;
			}
			else
			{
				this.bindingMode = BindingMode.OneWay;
			}
			// Substitutes run only if a binding pushes in the unsupported direction, and they then
			// throw NotSupportedException.
			this.convertFunction = convertFunction ?? DefaultConvert;
			this.convertBackFunction = convertBackFunction ?? DefaultConvertBack;
		}




		public override BindingMode BindingMode
		{
			get { return this.bindingMode; }
		}




		protected override void ConvertInputValue(TInputValue oldValue, TInputValue newValue)
		{
			// Only the new value is converted; the old value is ignored.
			this.OutputValue = this.convertFunction(newValue);
		}


		protected override void ConvertOutputValue(TOutputValue oldValue, TOutputValue newValue)
		{
			this.InputValue = this.convertBackFunction(newValue);
		}




		protected override void Dispose(bool disposing)
		{
			// The base class is disposed first, then the delegates are dropped so they no longer
			// hold whatever they captured.
			base.Dispose(disposing);


			this.convertBackFunction = null;
			this.convertFunction = null;
		}




		[NotNull]
		private static TOutputValue DefaultConvert([NotNull] TInputValue node)
		{
			throw new NotSupportedException();
		}


		private static TInputValue DefaultConvertBack([NotNull] TOutputValue arg)
		{
			throw new NotSupportedException();
		}
	}
}
