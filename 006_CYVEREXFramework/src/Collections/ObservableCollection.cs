/*
 * Wraps a List<T> and raises CollectionChanged after changes made through its methods. Each change
 * fills one shared event-argument object, calls the handlers inside a reentrancy-blocking scope on
 * a reference counter, and then resets the arguments. Add, insert, remove, replace, move and clear
 * operations check reentrancy before touching the list. Single-item edits go through Insert,
 * RemoveAt and SetItem, while AddRange and Remove(ICollection) raise one event per batch. Handlers
 * are registered with a lock-free compare-and-swap loop, and Dispose empties the list and drops
 * the handlers without raising an event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;


namespace CYVEREX.Framework.Collections
{
    /// <summary>
    ///     <see cref="System.Collections.Generic.List{T}" /> with a built-in observable.
    /// </summary>
    [UsedImplicitly(
        ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign |
        ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature,
        ImplicitUseTargetFlags.WithMembers | ImplicitUseTargetFlags.Itself)]
    public class ObservableCollection<T> : IEnumerable<T>, IList<T>, INotifyCollectionChanged<T>, IDisposable
    {
        /// <summary>
        /// Every element lives in this list, and all reads go straight to it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "As designed.")]
        [NotNull]
        private readonly List<T> list = new List<T>();

        // 對於 Dispose 方法。
        private bool disposed;

        // 事件參數。
        [NotNull]
        private readonly NotifyCollectionChangedEventArgs<T> eventArgs = new NotifyCollectionChangedEventArgs<T>();

        // 處理重入行為。
        [NotNull]
        private readonly ReferenceCounter reentrancyState = new ReferenceCounter();

        // 集合刪除方法用。
        [NotNull]
        private readonly List<T> removeList = new List<T>();

        /// <summary>
        ///     事件。
        /// </summary>
        private EventHandler<NotifyCollectionChangedEventArgs<T>> collectionChanged;

        /// <summary>
        ///     返回新的空實例。
        /// </summary>
        public ObservableCollection()
            : this(null)
        {
        }

        /// <summary>
        ///     返回新實例。
        /// </summary>
        /// <param name="list">已知清單。</param>
        public ObservableCollection([CanBeNull] IEnumerable<T> list)
        {
            // A null source gives an empty collection rather than an exception.
            if (list == null)
                return;

            // The parameter shadows the field, so this.list is the backing store; copying raises
            // nothing because no handler can be attached yet.
            foreach (var item in list)
                this.list.Add(item);
        }

        /// <summary>
        ///     解構子。
        /// </summary>
        ~ObservableCollection()
        {
            // The finalizer passes false, which Dispose(bool) treats as a no-op, so the finalizer
            // thread touches no state.
            Dispose(false);
        }

        /// <summary>
        ///     事件，當集合變更時。
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs<T>> CollectionChanged
        {
            add
            {
                // Lock-free add: read the current delegate, build a combined one, and publish it
                // only if the field still holds the delegate that was read.
                EventHandler<NotifyCollectionChangedEventArgs<T>> handler1 = collectionChanged;
                EventHandler<NotifyCollectionChangedEventArgs<T>> handler2;
                do
                {
                    handler2 = handler1;
                    var handler3 = (EventHandler<NotifyCollectionChangedEventArgs<T>>)Delegate.Combine(handler2, value);
                    // CompareExchange returns the value it found; if another thread swapped in a
                    // different delegate in the meantime, the loop retries from that value so no
                    // subscription is lost.
                    handler1 = System.Threading.Interlocked.CompareExchange(ref collectionChanged, handler3, handler2);
                } while (handler1 != handler2);
            }
            remove
            {
                EventHandler<NotifyCollectionChangedEventArgs<T>> handler1 = collectionChanged;
                EventHandler<NotifyCollectionChangedEventArgs<T>> handler2;
                do
                {
                    handler2 = handler1;
                    // This is the same retry loop as add; Delegate.Remove of a handler that is not
                    // subscribed leaves the delegate unchanged.
                    var handler3 = (EventHandler<NotifyCollectionChangedEventArgs<T>>)Delegate.Remove(handler2, value);
                    handler1 = System.Threading.Interlocked.CompareExchange(ref collectionChanged, handler3, handler2);
                } while (handler1 != handler2);
            }
        }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        ///     提供清單。
        /// </summary>
        [NotNull]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "As designed.")]
        protected internal List<T> Items
        {
            // This is the live backing list, so changes made through it skip the reentrancy check
            // and raise no CollectionChanged.
            get { return list; }
        }

        /// <summary>
        ///     指定項目。
        /// </summary>
        /// <param name="index">編號。</param>
        public T this[int index]
        {
            get { return list[index]; }
            // Setting goes through SetItem so that a replace notification is raised; reading
            // raises nothing.
            set { SetItem(index, value); }
        }

        /// <summary>
        ///     釋放記憶體。
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the managed cleanup has already run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     加入項目。
        /// </summary>
        /// <param name="item">項目。</param>
        public void Add(T item)
        {
            // Appending is an insert at the current end, so with three items the Add notification
            // carries index 3.
            int count = list.Count;
            Insert(count, item);
        }

        /// <summary>
        ///     加入項目清單。
        /// </summary>
        /// <param name="items">項目清單。</param>
        public void AddRange([NotNull] ICollection<T> items)
        {
            // The check runs before the empty test, so it applies even to an empty batch.
            CheckReentrancy();

            // An empty batch changes nothing and raises no event.
            if (items.Count == 0)
                return;

            list.AddRange(items);

            // Notification.
            eventArgs.SetItems(NotifyCollectionChangedAction.Add, items);
            // One Add notification covers the whole batch rather than one per item.
            OnCollectionChanged();
        }

        /// <summary>
        ///     清除列表內容。
        /// </summary>
        public virtual void Clear()
        {
            // Clearing an empty collection returns before the reentrancy check and raises nothing.
            if (Count == 0)
                return;

            CheckReentrancy();

            // Notification.
            NotifyCollectionReset(list);

            // The list is emptied only after the handlers have run, so during the Remove
            // notification they still see the old contents and are handed them.
            list.Clear();
        }

        /// <summary>
        ///     是否包含指定項目。
        /// </summary>
        /// <param name="item">項目。</param>
        /// <returns>是否包含。</returns>
        public bool Contains(T item)
        {
            return list.Contains(item);
        }

        /// <summary>
        ///     複製到陣列。
        /// </summary>
        /// <param name="array">陣列。</param>
        /// <param name="arrayIndex">起始索引值。</param>
        public void CopyTo([NotNull] T[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        /// <summary>
        ///     從頭部傳遞進而返回向量。
        /// </summary>
        /// <returns>向量。</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate",
            Justification = "Follow Microsoft format.")]
        public List<T>.Enumerator GetEnumerator()
        {
            // Returning the struct enumerator lets foreach on this type avoid an allocation; the
            // interface versions below box it.
            return list.GetEnumerator();
        }

        /// <summary>
        ///     指定項目索引值。
        /// </summary>
        /// <param name="item">項目。</param>
        /// <returns>索引值。</returns>
        public int IndexOf(T item)
        {
            return list.IndexOf(item);
        }

        /// <summary>
        ///     插入項目。
        /// </summary>
        /// <param name="index">位置。</param>
        /// <param name="item">項目。</param>
        public virtual void Insert(int index, T item)
        {
            CheckReentrancy();

            // List<T>.Insert validates the index, and an index equal to Count appends.
            list.Insert(index, item);

            // Notification.
            NotifyCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
        }

        /// <summary>
        ///     移動項目。
        /// </summary>
        /// <param name="oldIndex">舊編號。</param>
        /// <param name="newIndex">新編號。</param>
        public void Move(int oldIndex, int newIndex)
        {
            MoveItem(oldIndex, newIndex);
        }

        /// <summary>
        ///     刪除項目。
        /// </summary>
        /// <param name="item">項目。</param>
        /// <returns>是否刪除。</returns>
        public bool Remove(T item)
        {
            // Finding the first match gives RemoveAt an index, so the notification reports where
            // the item was; a missing item returns false with no event.
            int index = list.IndexOf(item);
            if (index < 0)
                return false;

            RemoveAt(index);

            return true;
        }

        /// <summary>
        ///     刪除項目。
        /// </summary>
        /// <param name="items">指定項目。</param>
        /// <returns>是否刪除。</returns>
        public bool Remove([NotNull] ICollection<T> items)
        {
            CheckReentrancy();

            if (items.Count == 0)
                return false;

            // This stays true only if every requested item was found; a duplicate in items removes
            // one more matching occurrence each time it appears.
            bool result = true;

            foreach (var item in items)
            {
                // List.Remove drops the first equal element, and each item found is gathered in
                // the reused removeList buffer.
                if (list.Remove(item))
                    removeList.Add(item);
                else
                    result = false;
            }

            // Notification.
            eventArgs.SetItems(NotifyCollectionChangedAction.Remove, removeList);
            // A single Remove notification carries the items actually removed, which can be none
            // when no requested item was present.
            OnCollectionChanged();

            // The buffer is emptied after the handlers have run, so the next batch starts clean.
            removeList.Clear();

            return result;
        }

        /// <summary>
        ///     移除指定索引值的項目。
        /// </summary>
        /// <param name="index">索引。</param>
        public virtual void RemoveAt(int index)
        {
            CheckReentrancy();

            // The item is captured before removal so the notification can carry it.
            T item = this[index];

            list.RemoveAt(index);

            // Notification.
            NotifyCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
        }

        /// <summary>
        ///     提供列舉器。
        /// </summary>
        /// <returns>列舉器。</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        ///     提供列舉器。
        /// </summary>
        /// <returns>列舉器。</returns>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        ///     循環動作。
        /// </summary>
        /// <param name="action">動作。</param>
        public void ForEach([NotNull] Action<T> action)
        {
            list.ForEach(action);
        }

        /// <summary>
        ///     釋放資源，通常由 <see cref="Dispose()" /> 呼叫。
        /// </summary>
        /// <param name="disposing">是否釋放內容。</param>
        protected virtual void Dispose(bool disposing)
        {
            // Calls made after a completed dispose do nothing.
            if (disposed)
                return;

            // On the finalizer path the list and handlers are left alone, and disposed stays
            // false.
            if (!disposing)
                return;

            // The list is cleared here without raising any notification, unlike Clear.
            list.Clear();

            // Event.
            collectionChanged = null;

            disposed = true;
        }

        /// <summary>
        ///     阻擋重入。
        /// </summary>
        [NotNull]
        protected IDisposable BlockReentrancy()
        {
            // This starts a scope on the shared counter and returns that counter, so a using block
            // disposes it once the handlers return.
            reentrancyState.Start();
            return reentrancyState;
        }

        /// <summary>
        ///     檢查重入限制。
        /// </summary>
        protected void CheckReentrancy()
        {
            reentrancyState.CheckReentrancy();
        }

        /// <summary>
        ///     移動項目。
        /// </summary>
        /// <param name="oldIndex">舊編號。</param>
        /// <param name="newIndex">新編號。</param>
        protected void MoveItem(int oldIndex, int newIndex)
        {
            CheckReentrancy();

            // The item is read before removal, because RemoveAt shifts later elements.
            T item = this[oldIndex];

            RemoveAt(oldIndex);
            // newIndex applies to the list after removal: moving index 0 to 2 in [a, b, c] gives
            // [b, c] and then [b, c, a]. RemoveAt and Insert each raise their own event, so
            // handlers see Remove, then Add, then Move.
            Insert(newIndex, item);

            // Notification.
            NotifyCollectionChanged(item, newIndex, oldIndex);
        }

        /// <summary>
        ///     列集合變更時。
        /// </summary>
        protected void OnCollectionChanged()
        {
            // Handlers run inside the blocking scope, so a change made from a handler meets
            // CheckReentrancy while that scope is open.
            if (collectionChanged != null)
                using (BlockReentrancy())
                    collectionChanged(this, eventArgs);

            // One argument object is reused for every notification, so it is reset after each
            // raise, with or without handlers, before the next change refills it.
            eventArgs.Reset();
        }

        /// <summary>
        ///     設定項目。
        /// </summary>
        /// <param name="index">編號。</param>
        /// <param name="item">項目。</param>
        protected virtual void SetItem(int index, T item)
        {
            CheckReentrancy();

            // The old value is captured so the Replace notification can carry both the old and new
            // items at the same index.
            T oldItem = this[index];
            list[index] = item;

            // Notification.
            NotifyCollectionChanged(oldItem, item, index);
        }

        /// <summary>
        ///     異動集合重設時。
        /// </summary>
        /// <param name="oldItem">原始項目集合。</param>
        private void NotifyCollectionReset([NotNull] ICollection<T> oldItem)
        {
            // Clear is reported through the Remove action, with the live list as the removed
            // items.
            eventArgs.SetItems(NotifyCollectionChangedAction.Remove, oldItem);
            OnCollectionChanged();
        }

        /// <summary>
        ///     經由動作異動集合。
        /// </summary>
        /// <param name="action">動作。</param>
        /// <param name="item">異動的項目。</param>
        /// <param name="index">編號。</param>
        private void NotifyCollectionChanged(NotifyCollectionChangedAction action, T item, int index)
        {
            eventArgs.SetSingleItemAt(action, item, index);
            OnCollectionChanged();
        }

        /// <summary>
        ///     異動集合。
        /// </summary>
        /// <param name="item">異動的項目。</param>
        /// <param name="newIndex">編號。</param>
        /// <param name="oldIndex">舊編號。</param>
        private void NotifyCollectionChanged(T item, int newIndex, int oldIndex)
        {
            // The arguments are passed to SetMovedItem in old-then-new index order.
            eventArgs.SetMovedItem(item, oldIndex, newIndex);
            OnCollectionChanged();
        }

        /// <summary>
        ///     異動集合。
        /// </summary>
        /// <param name="oldItem">舊項目。</param>
        /// <param name="newItem">新項目。</param>
        /// <param name="index">編號。</param>
        private void NotifyCollectionChanged(T oldItem, T newItem, int index)
        {
            eventArgs.SetReplacedItemAt(newItem, oldItem, index);
            OnCollectionChanged();
        }
    }
}
