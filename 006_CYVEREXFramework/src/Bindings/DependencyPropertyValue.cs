/*
 * Stores one property's current value for one object. A value starts at the metadata default and
 * counts as unset until a SetValue call completes. The Value setter skips writes that the comparer
 * treats as equal, except while unset. SetValue first runs the coerce callbacks, which may rewrite
 * the stored value by reference, and then the change callbacks, with a guard against re-entry. The
 * base class holds its object through a WeakReference, so a value does not keep its owner alive.
 */
namespace CYVEREX.Framework.Bindings
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using CSLib.Net.Annotations;
	using CSLib.Net.Diagnostics;
	using NotNullAttribute = CSLib.Net.Annotations.NotNullAttribute;




	public sealed class DependencyPropertyValue<TValue>:
		DependencyPropertyValueBase
	{
		[NotNull]
		private readonly PropertyMetadata<TValue> metadata;


		private Func<TValue, TValue, bool> equalityComparer;


		private bool settingValue;


		private TValue value;


		private PropertyValueChangedCallback<TValue> valueChanged;


		private CoerceValueCallback<TValue> bindingValueChanged;


		private bool disposed;


		/// <summary>
		/// Stays true until a SetValue call runs its callbacks without throwing.
		/// </summary>
		private bool unsetFlag = true;




		internal DependencyPropertyValue(
			[NotNull] DependencyProperty dependencyProperty,
			[NotNull] DependencyObject dependencyObject):
			base(dependencyProperty, dependencyObject)
		{
			this.metadata = ((DependencyProperty<TValue>)dependencyProperty).GetMetadata(dependencyObject);
			// The default factory runs once for each value, so each object gets its own default.
			this.value = this.metadata.DefaultValue();
			this.equalityComparer = this.metadata.EqualityComparer;
		}




		[NotNull]
		[UsedImplicitly]
		public Func<TValue, TValue, bool> EqualityComparer
		{
			get { return this.equalityComparer; }


			set
			{
				Validate.ArgumentNotNull(value, nameof(value));


				this.equalityComparer = value;
			}
		}


		public bool IsUnset
		{
			get { return this.unsetFlag; }
		}


		[NotNull]
		[UsedImplicitly]
		public PropertyMetadata<TValue> PropertyMetadata
		{
			get { return this.metadata; }
		}


		public TValue Value
		{
			get { return this.value; }


			set
			{
				// Example: with a default of 0, the first write of 0 still runs SetValue because
				// the value is unset; a second write of 0 is skipped.
				if (!this.equalityComparer(this.value, value) || this.unsetFlag)
				{
					this.SetValue(ref value);
				}
			}
		}


		[UsedImplicitly]
		public bool IsDisposed
		{
			get { return this.disposed; }
		}




		private void SetIsDisposed(bool value)
		{
			this.disposed = value;
		}


		[SuppressMessage(
			"Microsoft.Usage",
			"CA2225:OperatorOverloadsHaveNamedAlternates",
			Justification = "It already has an alternative - Value property.")]
		public static implicit operator TValue([NotNull] DependencyPropertyValue<TValue> dependencyPropertyValue)
		{
			return dependencyPropertyValue.Value;
		}


		public void AddValueChangedCallback([NotNull] PropertyValueChangedCallback<TValue> callback)
		{
			this.valueChanged += callback;
		}


		[UsedImplicitly]
		public void RemoveValueChangedCallback([NotNull] PropertyValueChangedCallback<TValue> callback)
		{
			this.valueChanged -= callback;
		}


		[NotNull]
		internal void AddCoerceCallback(CoerceValueCallback<TValue> callback)
		{
			this.bindingValueChanged += callback;
		}


		[NotNull]
		internal void RemoveCoerceCallback(CoerceValueCallback<TValue> callback)
		{
			this.bindingValueChanged -= callback;
		}


		internal void SetValue(ref TValue value)
		{
			// A write made by a callback during SetValue is ignored, because the guard is already
			// set.
			if (this.settingValue)
			{
				return;
			}


			TValue oldValue = this.value;


			// Stored before any callback runs, so callbacks that read Value see the new value.
			this.value = value;
			this.settingValue = true;

			try
			{
				if (this.bindingValueChanged != null)
				{
					// Coerce callbacks receive the field by reference and may replace what is
					// stored.
					this.bindingValueChanged(ref this.value);
				}


				if (this.valueChanged != null)
				{
					// Change callbacks get the value as passed in, before coercion, not the
					// possibly coerced field.
					this.valueChanged(oldValue, value);
				}


				this.unsetFlag = false;
			}
			finally
			{
				// Resets the guard even when a callback throws; in that case unsetFlag keeps its
				// previous value.
				this.settingValue = false;
			}
		}


		protected override void Dispose(bool disposing)
		{
			if (this.IsDisposed)
			{
				return;
			}


			// On the finalizer path nothing is released and IsDisposed stays false.
			if (!disposing)
			{
				return;
			}


			this.equalityComparer = null;
			this.value = default(TValue);
			this.valueChanged = null;
			this.bindingValueChanged = null;


			this.SetIsDisposed(true);
		}
	}




	public abstract class DependencyPropertyValueBase:
		IDisposable
	{
		[NotNull]
		private readonly WeakReference dependencyObject;


		[NotNull]
		private readonly DependencyProperty dependencyProperty;




		protected DependencyPropertyValueBase(
			[NotNull] DependencyProperty dependencyProperty,
			[NotNull] DependencyObject dependencyObject)
		{
			this.dependencyProperty = dependencyProperty;
			// A weak reference, so the DependencyObject getter returns null once the owner has
			// been collected.
			this.dependencyObject = new WeakReference(dependencyObject);
		}




		~DependencyPropertyValueBase()
		{
			this.Dispose(false);
		}




		[CanBeNull]
		[UsedImplicitly]
		public DependencyObject DependencyObject
		{
			get { return this.dependencyObject.IsAlive ? (DependencyObject)this.dependencyObject.Target : null; }
		}


		[NotNull]
		[UsedImplicitly]
		public DependencyProperty DependencyProperty
		{
			get { return this.dependencyProperty; }
		}




		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}




		protected abstract void Dispose(bool disposing);
	}
}
