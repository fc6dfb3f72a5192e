/*
 * Mirrors an observable collection of models as children of a parent game object. Each model gets
 * one object built by the subclass's CreateGameObject. That object is kept in a model-to-object
 * dictionary and placed in the parent's Children. Assigning ItemsSource runs ChangeItemsSource,
 * which unhooks and clears the old collection, then subscribes to the new one and builds all of
 * its objects. Later Add, Remove and Replace notifications go through the same create and remove
 * helpers, and Dispose detaches, removes and disposes every object still mapped.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Templates;

namespace CYVEREX.Framework
{
	/// <summary>
	/// Base class for game object factories.
	/// </summary>
	/// <typeparam name="TModel">Type of object models which are the data sources for this factory.</typeparam>
	[UsedImplicitly(ImplicitUseKindFlags.InstantiatedNoFixedConstructorSignature, ImplicitUseTargetFlags.WithMembers)]
	public abstract class GameObjectFactory<TModel> : DependencyObject
		where TModel : GameObjectModel
	{
		[NotNull]
		private readonly GameObject m_gameObject;

		/// <summary>
		/// Models are the keys, so a model that appears twice in the source makes Dictionary.Add
		/// throw in CreateGameObjects.
		/// </summary>
		[NotNull]
		private readonly Dictionary<TModel, TemplatedGameObject> m_gameObjects = new Dictionary<TModel, TemplatedGameObject>();

		[NotNull]
		private readonly DependencyPropertyValue<ObservableCollection<TModel>> m_itemsSourceProperty;

		/// <summary>
		/// Makes the cleanup in Dispose run at most once.
		/// </summary>
		private bool m_isDisposed;

		/// <summary>
		/// Dependency property for <see cref="ItemsSource" />.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification = "As designed.")]
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "As designed.")]
		[UsedImplicitly]
		public static readonly DependencyProperty<ObservableCollection<TModel>> ItemsSourceProperty =
			DependencyProperty.Register(
				"ItemsSource",
				typeof(GameObjectFactory<TModel>),
				new PropertyMetadata<ObservableCollection<TModel>>(() => new ObservableCollection<TModel>(), (a, b) => (object)a == (object)b));

		/// <summary>
		/// Creates a new <see cref="GameObjectFactory{TModel}" />.
		/// </summary>
		/// <param name="gameObject">Parent game object.</param>
		protected GameObjectFactory([NotNull] GameObject gameObject)
		{
			m_gameObject = gameObject;
			m_itemsSourceProperty = GetDependencyPropertyValue(ItemsSourceProperty);
			// From now on, every assignment to ItemsSource calls ChangeItemsSource with the old
			// and new collections; the registered metadata supplies an empty collection as default
			// and compares values by reference.
			m_itemsSourceProperty.AddValueChangedCallback(ChangeItemsSource);
		}

		/// <summary>
		/// Creates the managed object from the provided model.
		/// </summary>
		/// <param name="objectModel">Model to create game object from.</param>
		/// <returns>Created game object.</returns>
		[NotNull]
		protected abstract TemplatedGameObject CreateGameObject([NotNull] TModel objectModel);

		/// <summary>
		/// Game object enumerable that backs this factory.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This collection comes from an external source.")]
		[NotNull]
		public ObservableCollection<TModel> ItemsSource
		{
			get { return m_itemsSourceProperty.Value; }
			set { m_itemsSourceProperty.Value = value; }
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing">
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && !m_isDisposed)
			{
				// The handler is detached first, so notifications from the source cannot add
				// objects while they are being torn down.
				if (m_itemsSourceProperty.Value != null)
					m_itemsSourceProperty.Value.CollectionChanged -= HandleItemsSourceCollectionChanged;

				foreach (TemplatedGameObject gameObject in m_gameObjects.Values)
				{
					m_gameObject.Children.Remove(gameObject);
					gameObject.Dispose();
				}

				// Clearing happens after the loop because removing entries from a dictionary while
				// enumerating its Values would throw.
				m_gameObjects.Clear();
				m_isDisposed = true;
			}

			// Base disposal runs on every call, including repeated ones.
			base.Dispose(disposing);
		}

		[NotNull]
		private void HandleItemsSourceCollectionChanged(
			[CanBeNull] object sender,
			[CanBeNull] NotifyCollectionChangedEventArgs<TModel> notifyCollectionChangedEventArgs)
		{
			// Actions other than Add, Remove and Replace fall through and leave the children
			// unchanged.
			switch (notifyCollectionChangedEventArgs.Action)
			{
				case NotifyCollectionChangedAction.Add:
					CreateGameObjects(
						notifyCollectionChangedEventArgs.NewItems,
						notifyCollectionChangedEventArgs.NewStartingIndex);
					break;

				case NotifyCollectionChangedAction.Remove:
					RemoveGameObjects(notifyCollectionChangedEventArgs.OldItems);
					break;

				// Old objects are removed and disposed before the new ones are inserted at
				// NewStartingIndex.
				case NotifyCollectionChangedAction.Replace:
					RemoveGameObjects(notifyCollectionChangedEventArgs.OldItems);

					CreateGameObjects(
						notifyCollectionChangedEventArgs.NewItems,
						notifyCollectionChangedEventArgs.NewStartingIndex);
					break;
			}
		}

		[NotNull]
		private void ChangeItemsSource(
			[CanBeNull] ObservableCollection<TModel> oldItemsSource,
			[NotNull] ObservableCollection<TModel> newItemsSource)
		{
			// The name "value" is reported because this collection arrives through the ItemsSource
			// setter.
			Validate.ArgumentNotNull(newItemsSource, "value");

			oldItemsSource.CollectionChanged -= HandleItemsSourceCollectionChanged;
			RemoveGameObjects(oldItemsSource);

			newItemsSource.CollectionChanged += HandleItemsSourceCollectionChanged;
			// A starting index of -1 appends each new object to the end of Children in enumeration
			// order.
			CreateGameObjects(newItemsSource, -1);
		}

		[NotNull]
		private void CreateGameObjects([NotNull] IEnumerable<TModel> objectModels, int startingIndex)
		{
			foreach (TModel objectModel in objectModels)
			{
				TemplatedGameObject gameObject = CreateGameObject(objectModel);

				m_gameObjects.Add(objectModel, gameObject);
				// With startingIndex 3 and two models, the objects land at child positions 3 and
				// 4, keeping source order.
				if (startingIndex == -1)
				{
					m_gameObject.Children.Add(gameObject);
				}
				else
				{
					m_gameObject.Children.Insert(startingIndex, gameObject);
					++startingIndex;
				}
			}
		}

		[NotNull]
		private void RemoveGameObjects([NotNull] IEnumerable<TModel> objectModels)
		{
			foreach (TModel objectModel in objectModels)
			{
				// Models that never received an object are skipped.
				if (!m_gameObjects.ContainsKey(objectModel)) continue;

				// The child is matched by reference identity; Single throws unless the mapped
				// object occurs exactly once among the parent's children.
				TemplatedGameObject gameObject =
					m_gameObject.Children.OfType<TemplatedGameObject>()
						.Where(g => (object)g == (object)m_gameObjects[objectModel])
						.Single();

				m_gameObjects.Remove(objectModel);
				m_gameObject.Children.Remove(gameObject);
				gameObject.Dispose();
			}
		}
	}
}
