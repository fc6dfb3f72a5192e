/*
 * Carries one collection change as an action plus new and old item lists, each with a starting
 * index, filled through internal setter methods. Every setter except SetAllChanges first puts both
 * indexes to -1, then puts the items into NewItems when the action is Add and into OldItems
 * otherwise; Replace and Move fill both lists. The item lists are only appended to, and only Reset
 * empties them, so reusing an instance without Reset in between accumulates items from earlier
 * changes. Because the constructor is internal, only code in the same assembly can create and fill
 * one.
 */
namespace CYVEREX.Framework.Collections
{
    using System;
    using System.Collections.Generic;
    using CSLib.Net.Annotations;


    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
    public sealed class NotifyCollectionChangedEventArgs<TItem> : EventArgs
    {
        #region Fields

        /// <summary>
        /// Keeps its default until a setter runs; Reset leaves it unchanged.
        /// </summary>
        private NotifyCollectionChangedAction action;
        [NotNull] private readonly List<TItem> newItems = new List<TItem>();
        /// <summary>
        /// Starts at 0, not -1, until Reset or a setter runs; -1 afterwards means no position was
        /// given.
        /// </summary>
        private int newStartingIndex;
        private int oldStartingIndex;
        [NotNull] private readonly List<TItem> oldItems = new List<TItem>();
        #endregion

        #region Constructors

        internal NotifyCollectionChangedEventArgs()
        {
        }
        #endregion

        #region Properties

        public NotifyCollectionChangedAction Action
        {
            get { return action; }
        }

        [NotNull]
        public IList<TItem> NewItems
        {
            // Returns the backing list itself rather than a copy.
            get { return newItems; }
        }

        public int NewStartingIndex
        {
            get { return newStartingIndex; }
        }

        [NotNull]
        public IList<TItem> OldItems
        {
            get { return oldItems; }
        }

        public int OldStartingIndex
        {
            get { return oldStartingIndex; }
        }
        #endregion

        #region Private methods

        private void SetAction(NotifyCollectionChangedAction newAction)
        {
            action = newAction;
        }

        private void SetNewStartingIndex(int index)
        {
            this.newStartingIndex = index;
        }

        private void SetOldStartingIndex(int index)
        {
            this.oldStartingIndex = index;
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Empties both lists and puts both indexes to -1, but leaves Action as it was.
        /// </summary>
        internal void Reset()
        {
            newItems.Clear();
            oldItems.Clear();
            SetNewStartingIndex(-1);
            SetOldStartingIndex(-1);
        }

        /// <summary>
        /// Appends to whatever the lists already hold and sets both indexes exactly as given,
        /// without first putting them to -1.
        /// </summary>
        internal void SetAllChanges(NotifyCollectionChangedAction action, [NotNull] IList<TItem> newItems, int newStartingIndex,
            [NotNull] IList<TItem> oldItems, int oldStartingIndex)
        {
            SetAction(action);
            this.newItems.AddRange(newItems);
            SetNewStartingIndex(newStartingIndex);
            this.oldItems.AddRange(oldItems);
            SetOldStartingIndex(oldStartingIndex);
        }

        /// <summary>
        /// Neither index is taken from the caller, so the matching index stays -1.
        /// </summary>
        internal void SetItems([NotNull] NotifyCollectionChangedAction action, [NotNull] ICollection<TItem> items)
        {
            SetNewStartingIndex(-1);
            SetOldStartingIndex(-1);
            SetCollectionChange(action, items, -1);
        }

        internal void SetSingleItem(NotifyCollectionChangedAction action, TItem item)
        {
            SetNewStartingIndex(-1);
            SetOldStartingIndex(-1);
            // Wraps the single item in a one-element array so it takes the same path as a
            // collection.
            SetCollectionChange(action, new[] { item }, -1);
        }

        internal void SetReplacedItems([NotNull] ICollection<TItem> newItems, [NotNull] ICollection<TItem> oldItems)
        {
            SetNewStartingIndex(-1);
            SetOldStartingIndex(-1);
            SetCollectionChange(NotifyCollectionChangedAction.Replace, newItems, oldItems, -1, -1);
        }

        internal void SetItemsAt([NotNull] NotifyCollectionChangedAction action, [NotNull] ICollection<TItem> items,
            int index)
        {
            SetNewStartingIndex(-1);
            SetOldStartingIndex(-1);
            // The index lands in NewStartingIndex for Add and in OldStartingIndex otherwise; the
            // other stays -1. SetItemsAt with a non-Add action, items and 3 gives OldStartingIndex
            // 3 and NewStartingIndex -1.
            SetCollectionChange(action, items, index);
        }

        internal void SetSingleItemAt(NotifyCollectionChangedAction action, TItem item, int index)
        {
            SetNewStartingIndex(-1);
            SetOldStartingIndex(-1);
            SetCollectionChange(action, new[] { item }, index);
        }

        internal void SetReplaceSingle(TItem newItem, TItem oldItem)
        {
            SetNewStartingIndex(-1);
            SetOldStartingIndex(-1);
            SetCollectionChange(NotifyCollectionChangedAction.Replace, new[] { newItem }, new[] { oldItem }, -1, -1);
        }

        internal void SetReplacedItemsAt([NotNull] ICollection<TItem> newItems, [NotNull] ICollection<TItem> oldItems, int index)
        {
            SetNewStartingIndex(-1);
            SetOldStartingIndex(-1);
            // Both lists get the same index because the replacement happens at one position.
            SetCollectionChange(NotifyCollectionChangedAction.Replace, newItems, oldItems, index, index);
        }

        internal void SetMovedItems([NotNull] ICollection<TItem> items, int oldIndex, int newIndex)
        {
            SetNewStartingIndex(-1);
            SetOldStartingIndex(-1);
            // The same items fill both lists; newIndex goes to NewStartingIndex and oldIndex to
            // OldStartingIndex.
            SetCollectionChange(NotifyCollectionChangedAction.Move, items, items, newIndex, oldIndex);
        }

        internal void SetMovedItem(TItem item, int oldIndex, int newIndex)
        {
            SetNewStartingIndex(-1);
            SetOldStartingIndex(-1);
            TItem[] items;
            // One array serves as both new and old items; AddRange copies its elements, so the two
            // lists stay separate. SetMovedItem(x, 2, 5) gives NewItems [x], OldItems [x],
            // NewStartingIndex 5, OldStartingIndex 2.
            items = new TItem[] { item };
            SetCollectionChange(NotifyCollectionChangedAction.Move, items, items, newIndex, oldIndex);
        }

        internal void SetReplacedItemAt(TItem newItem, TItem oldItem, int index)
        {
            SetNewStartingIndex(-1);
            SetOldStartingIndex(-1);
            SetCollectionChange(NotifyCollectionChangedAction.Replace, new[] { newItem }, new[] { oldItem }, index,
                index);
        }
        #endregion

        #region Private members

        /// <summary>
        /// Sets the action, appends and sets the index together, so the last helper called decides
        /// Action; the two-list overload passes both helpers the same action.
        /// </summary>
        private void AddNewItems([NotNull] NotifyCollectionChangedAction action, [NotNull] IEnumerable<TItem> items,
            int index)
        {
            SetAction(action);
            newItems.AddRange(items);
            SetNewStartingIndex(index);
        }

        private void SetCollectionChange([NotNull] NotifyCollectionChangedAction action, [NotNull] IEnumerable<TItem> items,
            int index)
        {
            // Every action other than Add, including Replace or Move if passed here, fills only
            // the old items.
            if (action == NotifyCollectionChangedAction.Add)
                AddNewItems(action, items, index);
            else
                AddOldItems(action, items, index);
        }

        /// <summary>
        /// Fills both lists whatever the action, with index going to NewStartingIndex and oldIndex
        /// to OldStartingIndex.
        /// </summary>
        private void SetCollectionChange([NotNull] NotifyCollectionChangedAction action, [NotNull] IEnumerable<TItem> newItems,
            [NotNull] IEnumerable<TItem> oldItems, int index, int oldIndex)
        {
            AddNewItems(action, newItems, index);
            AddOldItems(action, oldItems, oldIndex);
        }

        private void AddOldItems([NotNull] NotifyCollectionChangedAction action, [NotNull] IEnumerable<TItem> items,
            int oldIndex)
        {
            SetAction(action);
            oldItems.AddRange(items);
            SetOldStartingIndex(oldIndex);
        }
        #endregion
    }
}
