using System.Collections.Generic;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Collections;

namespace CYVEREX.Framework.Hierarchy
{
	/// <summary>
	/// Base class for functional game object components.
	/// </summary>
	public class Functionality : GameEntity
	{
		[NotNull]
		private readonly ObservableCollection<Functionality> m_children;

		private bool m_isDisposed;

		/// <summary>
		/// Creates a new <see cref="Functionality" />.
		/// </summary>
		public Functionality()
		{
			// The collection is created and hooked once, so every later change to Children
			// registers or unregisters its items.
			m_children = new ObservableCollection<Functionality>();
			m_children.CollectionChanged += HandleChildrenCollectionChanged;
		}

		/// <summary>
		/// Enumeration of functional components that belong to the <see cref="GameObject" /> this object belongs to.
		/// </summary>
		[NotNull]
		public ObservableCollection<Functionality> Children
		{
			get { return m_children; }
		}

		/// <summary>
		/// Raises the <see cref="GameEntity.Disposed" /> event.
		/// </summary>
		/// <param name="disposing">
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
		/// </param>
		protected override void OnDisposed(bool disposing)
		{
			// The base runs on every call; the flag below only keeps the children from being
			// unhooked and disposed twice.
			base.OnDisposed(disposing);

			if (m_isDisposed) return;

			if (disposing)
			{
				// Unhook before disposing so disposing the collection cannot trigger child
				// registration changes.
				m_children.CollectionChanged -= HandleChildrenCollectionChanged;
				m_children.Dispose();
				m_isDisposed = true;
			}
		}

		/// <summary>
		/// Handles the <see cref="ObservableCollection{T}.CollectionChanged" /> event of <see cref="m_children" />.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="notifyCollectionChangedEventArgs">Event data.</param>
		[NotNull]
		private void HandleChildrenCollectionChanged(
			[CanBeNull] object sender,
			[CanBeNull] NotifyCollectionChangedEventArgs<Functionality> notifyCollectionChangedEventArgs)
		{
			// Only Add, Remove and Replace are handled; other actions leave registered children as
			// they are.
			switch (notifyCollectionChangedEventArgs.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddChildren(notifyCollectionChangedEventArgs.NewItems);
					break;

				case NotifyCollectionChangedAction.Remove:
					RemoveChildren(notifyCollectionChangedEventArgs.OldItems);
					break;

				case NotifyCollectionChangedAction.Replace:
					// On Replace the old children are unregistered before the new ones are
					// registered.
					RemoveChildren(notifyCollectionChangedEventArgs.OldItems);
					AddChildren(notifyCollectionChangedEventArgs.NewItems);
					break;
			}
		}

		/// <summary>
		/// Adds the specified children to this entity.
		/// </summary>
		/// <param name="children">Children to change.</param>
		[NotNull]
		private void AddChildren([NotNull] IEnumerable<Functionality> children)
		{
			foreach (Functionality child in children)
				AddChild(child);
		}

		/// <summary>
		/// Removes the specified children from this entity.
		/// </summary>
		/// <param name="children">Children to change.</param>
		[NotNull]
		private void RemoveChildren([NotNull] IEnumerable<Functionality> children)
		{
			foreach (Functionality child in children)
				RemoveChild(child);
		}
	}
}
