/*
 * Declares typed property keys and registers them in one static registry. Register builds a
 * DependencyProperty<T> with the given metadata, or a new default one, and adds it under its owner
 * type; any failure is wrapped in an InvalidOperationException whose message gives the name, value
 * type and owner type. DependencyObject checks ownership and lists its properties against the same
 * registry, while the generic subclass creates per-object values and bindings.
 */
namespace CYVEREX.Framework.Bindings
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using CSLib.Net.Annotations;
	using CSLib.Net.Diagnostics;
	using DependencyPropertiesDictionary = System.Collections.Generic.Dictionary<string, DependencyProperty>;




	public abstract class DependencyProperty:
		RegistryItem
	{
		/// <summary>
		/// Shared by all types. Ownership checks, property lists, AddOwner and type links all go
		/// through this single registry.
		/// </summary>
		[NotNull]
		internal static readonly ItemRegistry<DependencyProperty, DependencyObject> PropertyOwners =
			new ItemRegistry<DependencyProperty, DependencyObject>();


		[NotNull]
		private readonly string propertyName;


		[NotNull]
		private readonly Type valueType;


		/// <summary>
		/// Not readonly because SetOwnerType can replace it after construction.
		/// </summary>
		[NotNull]
		private Type ownerType;




		protected DependencyProperty(
			[NotNull] string name,
			[NotNull] Type ownerType,
			[NotNull] Type propertyType)
		{
			this.propertyName = name;
			this.ownerType = ownerType;
			this.valueType = propertyType;
		}




		[NotNull]
		public override string Name
		{
			get { return this.propertyName; }
		}


		[NotNull]
		public override Type OwnerType
		{
			get { return this.ownerType; }
		}




		[NotNull]
		public Type PropertyType
		{
			get { return this.valueType; }
		}




		[NotNull]
		public static DependencyPropertiesDictionary GetProperties([NotNull] Type type)
		{
			return PropertyOwners.GetAll(type);
		}


		public static bool IsOwner([NotNull] Type ownerType, [NotNull] DependencyProperty dependencyProperty)
		{
			return PropertyOwners.Contains(ownerType, dependencyProperty);
		}


		[NotNull]
		public static DependencyProperty<T> Register<T>(
			[NotNull] string name,
			[NotNull] Type ownerType)
		{
			// Casting null to PropertyMetadata<T> picks the metadata overload over the Func<T>
			// one, which a bare null would make ambiguous.
			return Register<T>(name, ownerType, (PropertyMetadata<T>)null);
		}


		[NotNull]
		public static DependencyProperty<T> Register<T>(
			[NotNull] string name,
			[NotNull] Type ownerType,
			[CanBeNull] Func<T> defaultValue)
		{
			try
			{
				// The default-value factory is wrapped in metadata. An exception thrown while
				// doing so is reported with the same message as a failed registration.
				return Register(name, ownerType, new PropertyMetadata<T>(defaultValue));
			}
			catch (Exception ex)
			{
				throw CreateRegisterException<T>(name, ownerType, ex);
			}
		}


		[NotNull]
		public static DependencyProperty<T> Register<T>(
			[NotNull] string name,
			[NotNull] Type ownerType,
			[CanBeNull] PropertyMetadata<T> metadata)
		{
			DependencyProperty<T> dependencyProperty;


			// Checked outside the try block, so null arguments surface as validation errors and
			// are not wrapped.
			Validate.ArgumentNotNull(name, nameof(name));
			Validate.ArgumentNotNull(ownerType, nameof(ownerType));


			try
			{
				dependencyProperty = new DependencyProperty<T>(
				name,
				ownerType,
				typeof(T),
				metadata ?? new PropertyMetadata<T>());


				PropertyOwners.Add(dependencyProperty, ownerType);
			}
			catch (Exception ex)
			{
				throw CreateRegisterException<T>(name, ownerType, ex);
			}


			return dependencyProperty;
		}


		[NotNull]
		private static InvalidOperationException CreateRegisterException<T>(
			[NotNull] string name,
			[NotNull] Type ownerType,
			[NotNull] Exception ex)
		{
			// The format arguments are, in order: property name, full name of T and full name of
			// the owner type.
			string message = string.Format(
				CultureInfo.InvariantCulture,
				ResourceStrings.GetString(-468149512),
				name,
				typeof(T).FullName,
				ownerType.FullName);


			return new InvalidOperationException(message, ex);
		}


		internal override void SetOwnerType(Type ownerType)
		{
			this.ownerType = ownerType;
		}
	}




	public sealed class DependencyProperty<TValue>:
		DependencyProperty
	{
		[NotNull]
		private readonly PropertyMetadata<TValue> metadata;




		internal DependencyProperty(
			[NotNull] string name,
			[NotNull] Type ownerType,
			[NotNull] Type propertyType,
			[NotNull] PropertyMetadata<TValue> metadata):
			base(name, ownerType, propertyType)
		{
			this.metadata = metadata;
		}




		[NotNull]
		public DependencyProperty<TValue> AddOwner([NotNull] Type ownerType)
		{
			// Registers this same property under one more owner type and returns the registry's
			// result cast back to the typed form.
			return (DependencyProperty<TValue>)PropertyOwners.Register(ownerType, this);
		}


		[NotNull]
		public PropertyMetadata<TValue> GetMetadata([NotNull] DependencyObject dependencyObject)
		{
			// Returns the metadata given at construction; the object argument does not affect the
			// result.
			return this.metadata;
		}


		[NotNull]
		internal Binding<TValue> CreateBinding(DependencyObject source, BindingMode bindingMode)
		{
			return new Binding<TValue>(source, this, bindingMode);
		}


		[NotNull]
		internal DependencyPropertyValue<TValue> CreateValue(DependencyObject dependencyObject)
		{
			Type dependencyObjectType = dependencyObject.GetType();


			// Links the concrete object type to the owner type before the value is created, so
			// later registry lookups for that object type take the link into account.
			ItemRegistry<DependencyProperty, DependencyObject>.LinkTypes(dependencyObjectType, this.OwnerType);


			return new DependencyPropertyValue<TValue>(this, dependencyObject);
		}
	}
}
