/*
 * Keeps the per-instance values and bindings of registered dependency properties.
 * GetDependencyPropertyValue creates each value the first time it is asked for, only for
 * properties that the registry links to this object's type, and caches it in propertyValues. The
 * SetBinding overloads record each binding expression in boundProperties under its target
 * property, and RemoveBindingExpression takes it out again; each step calls a virtual hook that
 * subclasses can override. Dispose clears every binding, disposes the cached values and then
 * raises Finalizing once.
 */
namespace CYVEREX.Framework.Bindings
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Threading;
	using System.Xml.Serialization;
	using CSLib.Net.Annotations;
	using CSLib.Net.Diagnostics;
	using CYVEREX.Framework.Serialization;




	public abstract class DependencyObject:
		IDisposable
	{
		/// <summary>
		/// Holds one binding expression per target property. SetBinding uses Dictionary.Add, so
		/// binding a property that is still bound throws ArgumentException until the old binding is
		/// removed.
		/// </summary>
		[NotNull]
		private readonly Dictionary<DependencyProperty, IBindingExpression> boundProperties =
			new Dictionary<DependencyProperty, IBindingExpression>();


		/// <summary>
		/// A cache filled on first access. Each entry is a DependencyPropertyValue&lt;TValue&gt;
		/// whose TValue matches its key, and the cast in GetDependencyPropertyValue relies on that.
		/// </summary>
		[NotNull]
		private readonly Dictionary<DependencyProperty, DependencyPropertyValueBase> propertyValues =
			new Dictionary<DependencyProperty, DependencyPropertyValueBase>();


		/// <summary>
		/// Set on the first Dispose call so that later calls return at once.
		/// </summary>
		private bool isDisposed;


		private EventHandler finalizing;




		protected DependencyObject()
		{
		}




		~DependencyObject()
		{
			this.Dispose(false);
		}




		/// <summary>
		/// Add and remove are lock-free. Each reads the current delegate, builds the combined or
		/// reduced one, and stores it only if the field has not changed meanwhile; otherwise it
		/// retries with the newer value, so concurrent subscribers are not lost.
		/// </summary>
		public event EventHandler Finalizing
		{
			add
			{
				EventHandler previousHandler;
				EventHandler currentHandler = this.finalizing;


				do
				{
					previousHandler = currentHandler;


					EventHandler newHandler = (EventHandler)Delegate.Combine(previousHandler, value);
					currentHandler = Interlocked.CompareExchange(ref this.finalizing, newHandler, previousHandler);
				}
				while (currentHandler != previousHandler);
			}


			remove
			{
				EventHandler previousHandler;
				EventHandler currentHandler = this.finalizing;


				do
				{
					previousHandler = currentHandler;


					EventHandler newHandler = (EventHandler)Delegate.Remove(previousHandler, value);
					currentHandler = Interlocked.CompareExchange(ref this.finalizing, newHandler, previousHandler);
				}
				while (currentHandler != previousHandler);
			}
		}


		[XmlIgnore]
		[SerializerIgnore]
		[NotNull]
		public Dictionary<string, DependencyProperty> DependencyProperties
		{
			// Looked up in the shared static registry by runtime type on every access, not cached
			// on the instance.
			get { return DependencyProperty.GetProperties(this.GetType()); }
		}




		public void Dispose()
		{
			this.Dispose(true);
			// An explicit Dispose has already cleaned up, so the finalizer need not run.
			GC.SuppressFinalize(this);
		}




		public void ClearAllBindings()
		{
			// ToList takes a snapshot, so entries removed while bindings are cleared (as
			// RemoveBindingExpression does) cannot break the enumeration.
			foreach (IBindingExpression bindingExpression in this.boundProperties.Values.ToList())
			{
				bindingExpression.ClearBinding();
			}
		}


		[NotNull]
		public BindingExpression<TValue> SetBinding<TValue>(
			[NotNull] DependencyProperty<TValue> dependencyProperty,
			[NotNull] Binding<TValue> binding)
		{
			BindingExpression<TValue> result = binding.CreateExpression(this, dependencyProperty);


			// Stored before OnBoundToSource runs, so the override already finds the expression in
			// the map.
			this.boundProperties.Add(dependencyProperty, result);


			this.OnBoundToSource(dependencyProperty, result);


			return result;
		}


		[NotNull]
		public BindingExpression<TValue> SetBinding<TValue>(
			[NotNull] DependencyProperty<TValue> dependencyProperty,
			[NotNull] DependencyObject source,
			[NotNull] DependencyProperty<TValue> sourceProperty)
		{
			return this.SetBinding<TValue>(dependencyProperty, source, sourceProperty, BindingMode.Default);
		}


		[NotNull]
		public BindingExpression<TValue> SetBinding<TValue>(
			[NotNull] DependencyProperty<TValue> dependencyProperty,
			[NotNull] DependencyObject source,
			[NotNull] DependencyProperty<TValue> sourceProperty,
			BindingMode bindingMode)
		{
			// The source property builds a Binding for the source object and mode; the general
			// overload then turns it into an expression and records it.
			Binding<TValue>binding = sourceProperty.CreateBinding(source, bindingMode);
			return this.SetBinding(dependencyProperty, binding);
		}


		public void ClearBinding<TValue>([NotNull] DependencyProperty<TValue> property)
		{
			IBindingExpression bindingExpression = this.GetBindingExpression(property);


			// A property that is not bound is left alone.
			if (bindingExpression != null)
			{
				bindingExpression.ClearBinding();
			}
		}


		[CanBeNull]
		public BindingExpression<TValue> GetBindingExpression<TValue>([NotNull] DependencyProperty<TValue> property)
		{
			BindingExpression<TValue> result = null;


			if (this.boundProperties.ContainsKey(property))
			{
				// The `as` cast returns null if the stored expression has another value type, so
				// callers cannot tell that case apart from an unbound property.
				result = this.boundProperties[property] as BindingExpression<TValue>;
			}


			return result;
		}


		[CanBeNull]
		public Binding<TValue> GetBinding<TValue>([NotNull] DependencyProperty<TValue> property)
		{
			BindingExpression<TValue> bindingExpression = this.GetBindingExpression(property);


			return bindingExpression != null ? bindingExpression.ParentBinding : null;
		}


		[NotNull]
		public DependencyPropertyValue<TValue> GetDependencyPropertyValue<TValue>(
			[NotNull] DependencyProperty<TValue> dependencyProperty)
		{
			// Only properties registered for this type, or for a type the registry links to it,
			// get a value; any other property throws InvalidOperationException with the type name
			// in its message.
			if (DependencyProperty.IsOwner(this.GetType(), dependencyProperty))
			{
				if (!this.propertyValues.ContainsKey(dependencyProperty))
				{
					// CreateValue also links this object's type to the property's owner type in
					// the registry; later calls return the same cached instance.
					DependencyPropertyValue<TValue> newValue = dependencyProperty.CreateValue(this);


					this.propertyValues.Add(dependencyProperty, newValue);


					return newValue;
				}


				return (DependencyPropertyValue<TValue>)this.propertyValues[dependencyProperty];
			}


			string message = string.Format(
				CultureInfo.InvariantCulture,
				ResourceStrings.GetString(-468149115),
				this.GetType().Name);


			throw new InvalidOperationException(message);
		}


		public bool IsDataBound<TValue>([NotNull] DependencyProperty<TValue> dependencyProperty)
		{
			return this.GetBindingExpression(dependencyProperty) != null;
		}


		[NotNull]
		internal void RemoveBindingExpression<TValue>([NotNull] DependencyProperty<TValue> dependencyProperty)
		{
			// An unknown property returns silently, so removing the same binding twice does no
			// harm.
			if (!this.boundProperties.TryGetValue(dependencyProperty, out IBindingExpression bindingExpression))
			{
				return;
			}


			this.boundProperties.Remove(dependencyProperty);


			this.OnUnboundFromSource(dependencyProperty, bindingExpression);
		}


		protected internal virtual void OnBindingCleared(
			[NotNull] DependencyProperty dependencyProperty,
			[NotNull] IBindingExpression bindingExpression)
		{
		}


		protected internal virtual void OnBindingSet(
			[NotNull] DependencyProperty targetProperty,
			[NotNull] IBindingExpression bindingExpression)
		{
		}


		/// <summary>
		/// The disposing flag is not checked, so a call from the finalizer does the same cleanup.
		/// Bindings are cleared while the values are still alive, then the values are disposed, and
		/// Finalizing is raised last.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (this.isDisposed)
			{
				return;
			}


			this.isDisposed = true;


			this.ClearAllBindings();


			foreach (DependencyPropertyValueBase dependencyPropertyValue in this.propertyValues.Values)
			{
				dependencyPropertyValue.Dispose();
			}


			this.propertyValues.Clear();


			if (this.finalizing != null)
			{
				this.finalizing(this, EventArgs.Empty);
				// Cleared after it is raised, so each handler runs at most once per object.
				this.finalizing = null;
			}
		}


		protected virtual void OnBoundToSource(
			[NotNull] DependencyProperty dependencyProperty,
			[NotNull] IBindingExpression bindingExpression)
		{
		}


		protected virtual void OnUnboundFromSource(
			[NotNull] DependencyProperty dependencyProperty,
			[NotNull] IBindingExpression bindingExpression)
		{
		}
	}
}
