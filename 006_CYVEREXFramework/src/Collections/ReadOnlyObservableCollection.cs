/*
 * Wraps an ObservableCollection and forwards counting, indexing, searching, copying, enumeration
 * and the change event to it, so the caller sees later changes made on the wrapped collection but
 * cannot change it through this type. The indexer setter throws, and no other member writes. The
 * wrapper holds no items of its own, only the reference passed to its constructor.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using CSLib.Net.Annotations;
#endregion

namespace CYVEREX.Framework.Collections
{
  public class ReadOnlyObservableCollection<TItem> : 
    IEnumerable<TItem>, INotifyCollectionChanged<TItem>, IEnumerable
  {
    #region Fields
    /// <summary>
    /// The wrapped collection, shared with whoever supplied it; every member reads through this
    /// reference.
    /// </summary>
    private readonly ObservableCollection<TItem> items;
    #endregion

    #region Events
    /// <summary>
    /// Subscriptions go straight to the wrapped collection's event; this wrapper keeps no handler
    /// list of its own.
    /// </summary>
    public event EventHandler<NotifyCollectionChangedEventArgs<TItem>> CollectionChanged
    {
      add { items.CollectionChanged += value; }
      remove { items.CollectionChanged -= value; }
    }
    #endregion

    #region Properties
    public int Count
    {
      get { return items.Count; }
    }

    public TItem this[int index]
    {
      get { return items[index]; }
      // The view is read-only: assigning through the indexer is refused.
      set { throw new NotSupportedException(); }
    }
    #endregion

    #region IList<TItem> Members

    public bool Contains(TItem item)
    {
      return items.Contains(item);
    }

    public void CopyTo([NotNull] TItem[] array, int index)
    {
      items.CopyTo(array, index);
    }

    #endregion

    #region IEnumerable<T> Members

    IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator()
    {
      return items.GetEnumerator();
    }

    /// <summary>
    /// This public overload returns the struct enumerator, so foreach over this type avoids boxing;
    /// the interface versions return the same enumerator boxed.
    /// </summary>
    public List<TItem>.Enumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }

    #endregion

    #region List<T> Members

    public void ForEach([NotNull] Action<TItem> action)
    {
      items.ForEach(action);
    }

    public int IndexOf(TItem item)
    {
      return items.IndexOf(item);
    }
    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      return items.GetEnumerator();
    }

    #endregion

    #region Class Constructor Methods

    /// <summary>
    /// Initializes a new instance of type <see cref="ReadOnlyObservableCollection{TItem}"/> 
    /// that wraps the specified list.
    /// </summary>
    /// <param name="collection">The observable collection.</param>
    public ReadOnlyObservableCollection([NotNull] ObservableCollection<TItem> collection)
    {
      items = collection;
    }
    #endregion
  }
}
