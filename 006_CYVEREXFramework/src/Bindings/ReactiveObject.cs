using System.ComponentModel;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;

namespace CYVEREX.Framework.Bindings
{
    /// <summary>
    /// represents an object whose value can be subscribed to base on whether or not it changes.
    /// </summary>
    /// <typeparam name="TObject">
    /// The type of object this is subscribing to.
    /// This type must implement <see cref="INotifyPropertyChanged"/> for it to function properly.
    /// </typeparam>
    /// <typeparam name="T">
    /// The type of value. This is what's being bound to.
    /// </typeparam>
    public class ReactiveObject<TObject, T> : DependencyObject where TObject : INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReactiveObject{TObject,T}"/> class.
        /// </summary>
        /// <param name="target">
        /// The target who's values is being bound.
        /// </param>
        /// <param name="propertyName">
        /// The name of the property on the target being bound.
        /// </param>
        /// <param name="getValue">
        /// The func delegate pointing to where the target's value may be retrieved.
        /// </param>
        /// <param name="setValue">
        /// The action delegate pointing to where the value will be updated to.
        /// </param>
        public ReactiveObject([NotNull] TObject target, [NotNull] string propertyName, [CanBeNull] System.Func<TObject, T> getValue, [CanBeNull] System.Action<TObject, T> setValue)
        {
            Validate.ArgumentNotNull(propertyName, nameof(propertyName));

            // The per-instance value store for the shared static ValueProperty must exist before
            // the Value reads and writes below.
            this.valueDependencyProperty = GetDependencyPropertyValue<T>(ValueProperty);
            
            this.target = target;
            this.getValue = getValue;
            this.setValue = setValue;
            this.propertyName = propertyName;

            // Listen for changes for the target, so we can update the dependency property.
            if (getValue != null)
            {
                // The handler is subscribed before the first read, so a change raised during
                // construction is not missed. The target holds a reference to this instance until
                // it is disposed.
                target.PropertyChanged += this.GettingValueOnPropertyChanged;
                // Reads the initial value from the target. With a getter present, the target's
                // value wins over the property default.
                this.Value = this.getValue(target);
            }

            // Apply the changes from the dependency property to the target.
            if (setValue != null)
            {
                // The callback is registered after the initial Value assignment, so that
                // assignment does not push back into the target.
                this.valueDependencyProperty.AddValueChangedCallback(this.SettingValueOnValueChanged);
                // Pushes the current value to the target once. With no getter this is the property
                // default; with one it writes back the value just read.
                setValue(target, this.Value);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Static on a generic type, so each TObject and T pair gets its own registered property.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification = "We need strict typing.")]
        public static readonly DependencyProperty<T> ValueProperty = DependencyProperty.Register<T>("Value", typeof(ReactiveObject<TObject, T>));

        private readonly DependencyPropertyValue<T> valueDependencyProperty;
        private readonly string propertyName;
        private readonly System.Func<TObject, T> getValue;
        private readonly System.Action<TObject, T> setValue;
        private readonly TObject target;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the object who's values are being bound to.
        /// </summary>
        public TObject Target => target;

        /// <summary>
        /// Gets or sets this object's value.
        /// </summary>
        public T Value {
            [UsedImplicitly]
            get => valueDependencyProperty.Value;
            set => valueDependencyProperty.Value = value;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Stops listening to the target, so it no longer holds or updates this instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && getValue != null)
            {
                target.PropertyChanged -= this.GettingValueOnPropertyChanged;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Sets the value of the target when the Value property notifies observers
        /// that it has changed. This is only called if the the corresponding <paramref name="setValue"/>
        /// is not null.
        /// </summary>
        /// <param name="oldValue">
        /// The object's previous value.
        /// </param>
        /// <param name="newValue">
        /// The object's current value.
        /// </param>
        private void SettingValueOnValueChanged(T oldValue, T newValue)
        {
            // The check uses object.Equals, not the metadata comparer. Equal values are not
            // written back, which stops set–notify–get loops between the two directions.
            if (object.Equals(oldValue, newValue)) return;
            if (setValue == null) return;

            setValue(target, newValue);
        }

        /// <summary>
        /// Sets the Value property when the target notifies observers that one of its
        /// own properties changed. This is only called after the corresponding <paramref name="getValue"/>
        /// was not null.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event (the changed object).
        /// </param>
        /// <param name="args">
        /// The name of the property that changed.
        /// </param>
        private void GettingValueOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The name match is exact and ordinal. A null or empty PropertyName, often meaning
            // "all properties changed", is ignored.
            if (args.PropertyName != propertyName) return;
            if (getValue == null) return;

            var observableValue = getValue(target);
            // Skipping equal values keeps a two-way binding from echoing the same change back to
            // the target.
            if (object.Equals(observableValue, Value)) return;

            Value = observableValue;
        }
        #endregion
    }
}
