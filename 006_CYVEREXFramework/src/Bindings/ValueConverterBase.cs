using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Bindings
{
    /// <summary>
    ///     Represents a base class for value converters.
    /// </summary>
    /// <typeparam name="TInputValue">
    ///     Type of the input value.
    /// </typeparam>
    /// <typeparam name="TOutputValue">
    ///     Type of the output value.
    /// </typeparam>
    public abstract class ValueConverterBase<TInputValue, TOutputValue> : DependencyObject
    {
        /// <summary>
        ///     Identifies the <see cref="P:InputValue" /> dependency property.
        /// </summary>
        [UsedImplicitly, SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", 
            Justification = "As designed.")]
        public static readonly DependencyProperty<TInputValue> InputValueProperty =
            DependencyProperty.Register<TInputValue>
            (
                "InputValue",
                typeof (ValueConverterBase<TInputValue, TOutputValue>), new PropertyMetadata<TInputValue>
                (
                    (a, b) => Equals(a, b)
                )
            );

        /// <summary>
        ///     Identifies the <see cref="P:OutputValue" /> dependency property.
        /// </summary>
        [UsedImplicitly, SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", 
            Justification = "As designed.")]
        public static readonly DependencyProperty<TOutputValue> OutputValueProperty =
            DependencyProperty.Register<TOutputValue>
            (
                "OutputValue",
                typeof (ValueConverterBase<TInputValue, TOutputValue>), new PropertyMetadata<TOutputValue>
                (
                    (a, b) => Equals(a, b)
                )
            );

        /// <summary>
        ///     Holds the input property value.
        /// </summary>
        private readonly DependencyPropertyValue<TInputValue> inputPropertyValue;

        /// <summary>
        ///     Holds the output property value.
        /// </summary>
        private readonly DependencyPropertyValue<TOutputValue> outputPropertyValue;

        /// <summary>
        ///     Indicates whether objects automatically disposed when no bindings are set.
        /// </summary>
        private readonly bool unbindAutomatically;

        /// <summary>
        ///     Indicates whether an property-value-changed event is being processed.
        /// </summary>
        private bool isProcessing;

        /// <summary>
        ///     The number of currently set bindings on the <see cref="P:OutputValue" /> property.
        /// </summary>
        private int numberOfActiveBindings;

        /// <summary>
        ///     Gets the binding mode.
        /// </summary>
        /// <value>
        ///     <see cref="CYVEREX.Framework.Bindings.BindingMode.OneWay" />, 
        ///     <see cref="CYVEREX.Framework.Bindings.BindingMode.OneWayToSource" />, or 
        ///     <see cref="CYVEREX.Framework.Bindings.BindingMode.TwoWay" />.
        /// </value>
        /// <remarks>
        ///     <list type="table">
        ///         <listheader>
        ///             <term>Value</term> 
        ///             <description>Meaning</description>
        ///         </listheader>
        ///         <item>
        ///             <term><see cref="CYVEREX.Framework.Bindings.BindingMode.OneWay" /></term>
        ///             <description>
        ///                 The binding is uni-directional. Only the 
        ///                 <see cref="P:OutputValue" /> property can be bound to the input property. 
        ///                 And the input property is not re-generated when changes to the 
        ///                 <see cref="P:OutputValue" /> property is notified.
        ///             </description>
        ///         </item>
        ///         <item>
        ///             <term><see cref="CYVEREX.Framework.Bindings.BindingMode.OneWayToSource" /></term>
        ///             <description>
        ///                 The binding is uni-directional. Only the input property can be bound to 
        ///                 the source property, and vice versa.
        ///             </description>
        ///         </item>
        ///         <item>
        ///             <term><see cref="CYVEREX.Framework.Bindings.BindingMode.TwoWay" /></term>
        ///             <description>
        ///                 The binding is bi-directional. The input property can be bound to the 
        ///                 <see cref="P:OutputValue" /> property, and vice versa. And changes to 
        ///                 the input property is notified, but the <see cref="P:OutputValue" />
        ///                 property does not.
        ///             </description>
        ///         </item>
        ///     </list>
        /// </remarks>
        [UsedImplicitly]
        public abstract BindingMode BindingMode { get; }

        /// <summary>
        ///     Gets or sets the input value.
        /// </summary>
        protected TInputValue InputValue
        {
            get { return inputPropertyValue.Value; }
            set { inputPropertyValue.Value = value; }
        }

        /// <summary>
        ///     Gets or sets the output value.
        /// </summary>
        protected TOutputValue OutputValue
        {
            get { return outputPropertyValue.Value; }
            set { outputPropertyValue.Value = value; }
        }
        /// <summary>
        ///     Gets whether objects automatically disposed when no bindings are set.
        /// </summary>
        /// <value>
        ///     <see langword="true" /> if instances are disposed when no bindings are set on them; 
        ///     <see langword="false" /> otherwise.
        /// </value>
        /// <remarks>
        ///     <para>
        ///         This setting can be overridden during construction time with 
        ///         the <see paramref="unbindAutomatically" /> parameter.
        ///     </para>
        /// </remarks>
        [UsedImplicitly]
        protected bool UnbindAutomatically
        {
            get { return unbindAutomatically; }
        }

        /// <summary>
        ///     Initializes a new instance of the 
        ///     <see cref="CYVEREX.Framework.Bindings.ValueConverterBase{TInputValue, TOutputValue}"/> 
        ///     class.
        /// </summary>
        /// <param name="unbindAutomatically">
        ///     <see langword="true" /> if instances are disposed when no bindings are set on them; 
        ///     <see langword="false" /> otherwise.
        /// </param>
        /// <param name="outputValueEqualityComparer">
        ///     The comparer object to use for comparing output values. Use this comparer when 
        ///     determining which output values have been changed. If <see langword="null"/>, 
        ///     an instance of the type returned by the static 
        ///     <see cref="M:PropertyMetadataBase.TryGetDefaultValueComparer{T}" /> is used.
        /// </param>
        protected ValueConverterBase([CanBeNull] Func<TOutputValue, TOutputValue, bool> outputValueEqualityComparer, bool unbindAutomatically)
        {
            // Stored before any callback is registered, because the binding hooks read this flag
            // to decide whether this instance counts bindings and disposes itself.
            this.unbindAutomatically = unbindAutomatically;

            inputPropertyValue = GetDependencyPropertyValue(InputValueProperty);
            inputPropertyValue.AddValueChangedCallback((oldValue, newValue) =>
            {
                // The flag stops the two values from feeding each other endlessly: a conversion
                // that writes OutputValue raises the output callback, which returns here at once
                // instead of converting back into InputValue.
                if (isProcessing) return;

                // The flag is cleared once the conversion ends, whether it returns normally or
                // throws, so later changes in either direction are still converted.
                isProcessing = true;
                try
                {
                    ConvertInputValue(oldValue, newValue);
                }
                finally
                {
                    isProcessing = false;
                }
            });

            outputPropertyValue = GetDependencyPropertyValue(OutputValueProperty);
            // Both callbacks share one flag, so only one conversion runs at a time, in either
            // direction. A change made while a conversion is running is not converted.
            outputPropertyValue.AddValueChangedCallback((oldValue, newValue) =>
            {
                if (isProcessing) return;

                isProcessing = true;
                try
                {
                    ConvertOutputValue(oldValue, newValue);
                }
                finally
                {
                    isProcessing = false;
                }
            });
            // The comparer decides whether a newly written output value counts as a change. It is
            // assigned after the callbacks are registered but before the constructor returns, so
            // no outside write can reach the output value before it is in place.
            if (outputValueEqualityComparer == null)
            {
                // No comparer specified, use the default value comparer if possible.
                outputValueEqualityComparer = PropertyMetadataBase.TryGetDefaultValueComparer<TOutputValue>();
                // When no default comparer exists for TOutputValue, construction fails instead of
                // going ahead without a way to compare output values. The message names the full
                // type name of TOutputValue.
                if (outputValueEqualityComparer == null)
                {
                    var message = string.Format
                    (
                        CultureInfo.InvariantCulture,
                        Resources.EX_ValueConverterBase_InvalidOutputValueEqualityComprarer,
                        typeof (TOutputValue).FullName
                    );
                    throw new InvalidOperationException(message);
                }
            }
            // A comparer supplied by the caller always replaces any default, and the default is
            // looked up only when none is given.
            outputPropertyValue.EqualityComparer = outputValueEqualityComparer;
        }

        /// <summary>
        ///     Converts the value of <see cref="P:InputValue" /> to 
        ///     <see cref="P:OutputValue" />.
        /// </summary>
        /// <param name="oldValue">
        ///     The old value of <see cref="P:InputValue" />.
        /// </param>
        /// <param name="newValue">
        ///     The new value of <see cref="P:InputValue" />.
        /// </param>
        /// <remarks>
        ///     If <see cref="P:BindingMode" /> returns 
        ///     <see cref="CYVEREX.Framework.Bindings.BindingMode.OneWay" />, 
        ///     throw <see cref="System.NotSupportedException" />.
        /// </remarks>
        protected abstract void ConvertInputValue(TInputValue oldValue, TInputValue newValue);

        /// <summary>
        ///     Converts the value of <see cref="P:OutputValue" /> to 
        ///     <see cref="P:InputValue" />.
        /// </summary>
        /// <param name="oldValue">
        ///     The old value of <see cref="P:OutputValue" />.
        /// </param>
        /// <param name="newValue">
        ///     The new value of <see cref="P:OutputValue" />.
        /// </param>
        /// <remarks>
        ///     If <see cref="P:BindingMode" /> returns 
        ///     <see cref="CYVEREX.Framework.Bindings.BindingMode.OneWayToSource" />, 
        ///     throw <see cref="System.NotSupportedException" />.
        /// </remarks>
        protected abstract void ConvertOutputValue(TOutputValue oldValue, TOutputValue newValue);

        /// <summary>
        ///     Called when a binding is cleared on a <see cref="DependencyProperty"/>.
        /// </summary>
        /// <param name="dependencyProperty">
        ///     The source property identifier for which to unbind.
        /// </param>
        /// <param name="bindingExpression">
        ///     The binding specified by <see paramref="dependencyProperty" />.
        /// </param>
        protected internal override void OnBindingCleared(DependencyProperty dependencyProperty, IBindingExpression bindingExpression)
        {
            // Only bindings whose source is OutputValueProperty are counted, so bindings that read
            // the output value decide the lifetime. Other bindings cleared on this object never
            // change the count.
            base.OnBindingCleared(dependencyProperty, bindingExpression);
            if 
            (
                unbindAutomatically && 
                bindingExpression.SourceProperty == OutputValueProperty
            ) 
            {
                // The counter goes up in OnBindingSet and down here, and both happen only while
                // unbindAutomatically is true. A clear with no matching set would take it below
                // zero, so the equality check would never pass.
                --numberOfActiveBindings;
                // The instance disposes itself as soon as the last counted binding is cleared. For
                // example, with two output bindings set, the first clear leaves 1 and the second
                // reaches 0 and calls Dispose.
                if (numberOfActiveBindings == 0)
                {
                    Dispose();
                }
            }
        }

        /// <summary>
        ///     Issues once a binding is set on a <see cref="DependencyProperty"/>.
        /// </summary>
        /// <param name="targetProperty">
        ///     The target property identifier for which to set the binding.
        /// </param>
        /// <param name="bindingExpression">
        ///     The binding to set to <see cref="P:targetProperty" />.
        /// </param>
        protected internal override void OnBindingSet(DependencyProperty targetProperty, IBindingExpression bindingExpression)
        {
            // Unlike OnBindingCleared, this override does not call the base method.
            if
            (
                unbindAutomatically && 
                bindingExpression.SourceProperty == OutputValueProperty
            )
            {
                // The count is kept only when automatic unbinding is enabled. With it off,
                // bindings are never counted and the instance is never disposed from here.
                ++numberOfActiveBindings;
            }
        }

        /// <summary>
        /// Occurs when a source property binding is removed. Inheritors must override this
        /// method instead of <see cref="M:OnBindingCleared"/>.
        /// </summary>
        /// <param name="dependencyProperty">The property from which the binding was removed.</param>
        /// <param name="bindingExpression">An object representing the cleared binding. You must cast this object 
        /// to a <see cref="T:IBindingExpression"/>.</param>
        protected override void OnUnboundFromSource(DependencyProperty dependencyProperty, IBindingExpression bindingExpression)
        {
            // Losing the source binding of InputValue disposes the instance at once, without
            // checking how many output bindings are still set.
            if (unbindAutomatically && dependencyProperty == InputValueProperty)
            {
                Dispose();
            }
        }

        /// <summary>
        /// Occurs when a source property is bound. Inheritors must override this
        /// method instead of <see cref="M:OnBindingSet"/>.
        /// </summary>
        /// <param name="dependencyProperty">The property that was bound.</param>
        /// <param name="bindingExpression">An object representing the new binding. You must cast this object 
        /// to a <see cref="T:IBindingExpression"/>.</param>
        protected override void OnBoundToSource(DependencyProperty dependencyProperty, IBindingExpression bindingExpression)
        {
            // Only a binding on InputValue carries a comparer over from its source. Bindings on
            // other properties leave the input comparer as it was.
            if (dependencyProperty != InputValueProperty)
            {
                return;
            }

            // The cast succeeds only when the expression is a BindingExpression<TInputValue>. Any
            // other implementation of IBindingExpression throws InvalidCastException here.
            var expression = (BindingExpression<TInputValue>)bindingExpression;
            // From now on, input changes are compared with the comparer from the source property's
            // metadata for that source object. It replaces the comparer the input value had
            // before, so the source and this converter agree on what counts as a change.
            inputPropertyValue.EqualityComparer = expression.SourceProperty.GetMetadata(expression.Source).EqualityComparer;
        }
    }
}
