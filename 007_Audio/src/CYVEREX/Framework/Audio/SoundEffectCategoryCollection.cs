namespace CYVEREX.Framework.Audio
{
    using System;
    using System.Linq;
    using Collections;
    using CSLib.Net.Diagnostics;
    using CSLib.Net.Annotations;

    /// <summary>
    /// This class represents a collection of <see cref="SoundEffectCategory"/>s.
    /// </summary>
    public sealed class SoundEffectCategoryCollection : ObservableCollection<SoundEffectCategory>
    {
        #region == Events ==

        /// <summary>
        /// Fires when the value of the <see cref="DefaultCategory"/> property changes.
        /// </summary>
        public event EventHandler DefaultCategoryChanged;

        internal void AddChangedHandler(EventHandler handler)
        {
            // Subscribers here hear about a volume change in any category of the collection, with
            // this collection as the sender rather than the category.
            this.anyCategoryVolumeChanged += handler;
        }

        internal void RemoveChangedHandler(EventHandler handler)
        {
            this.anyCategoryVolumeChanged -= handler;
        }

        #endregion

        #region == Fields ==

        private SoundEffectCategory defaultCategory;
        private EventHandler anyCategoryVolumeChanged;

        #endregion

        /// <summary>
        /// Gets default sound effect category.
        /// </summary>
        [CanBeNull]
        public SoundEffectCategory DefaultCategory
        {
            get
            {
                return this.defaultCategory;
            }

            private set
            {
                // Reference equality is compared, so setting the same category again raises no
                // DefaultCategoryChanged.
                if (this.defaultCategory == value)
                {
                    return;
                }

                this.defaultCategory = value;

                var defaultCategoryChanged = this.DefaultCategoryChanged;
                if (defaultCategoryChanged != null)
                {
                    defaultCategoryChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Sets default sound effect category.
        /// </summary>
        /// <param name="name">Category name</param>
        public void SetDefaultCategory([NotNull] string name)
        {
            // An unknown name yields null, which clears the default category and raises the change
            // event if one was set. With duplicate names the first match in collection order wins.
            var item = this.Where(i => i.Name == name).FirstOrDefault();
            this.DefaultCategory = item;
        }

        #region == Overrides ==

        /// <summary>
        /// Removes all elements in this collection.
        /// </summary>
        public override void Clear()
        {
            // Every category is unhooked before the base clear, so removed categories stop
            // forwarding volume changes to this collection.
            foreach (var i in this)
            {
                i.VolumeChanged -= this.HandleAnyCategoryVolumeChanged;
            }

            base.Clear();
        }

        /// <summary>
        /// Inserts new element at specified <paramref name="index">index</paramref>.
        /// </summary>
        /// <param name="index">Element's index</param>
        /// <param name="item">New element</param>
        public override void Insert(int index, [NotNull] SoundEffectCategory item)
        {
            // The handler is attached before the base insert so the category forwards volume
            // changes as soon as it is in the collection. Adding the same instance twice attaches
            // the handler twice and forwards each change twice.
            item.VolumeChanged += this.HandleAnyCategoryVolumeChanged;
            base.Insert(index, item);
        }

        /// <summary>
        /// Removes element at specified <paramref name="index">index</paramref>.
        /// </summary>
        /// <param name="index">Element's index</param>
        public override void RemoveAt(int index)
        {
            // The item is read before the base removal, because after it the index no longer
            // refers to this category.
            this[index].VolumeChanged -= this.HandleAnyCategoryVolumeChanged;
            base.RemoveAt(index);
        }

        /// <summary>
        /// Replace the element at a specified <paramref name="index">index</paramref>
        /// </summary>
        /// <param name="index">Element's index</param>
        /// <param name="item">New element</param>
        protected override void SetItem(int index, [NotNull] SoundEffectCategory item)
        {
            // The old category is unhooked and the new one hooked before the swap, so only items
            // in the collection forward volume changes.
            this[index].VolumeChanged -= this.HandleAnyCategoryVolumeChanged;
            item.VolumeChanged += this.HandleAnyCategoryVolumeChanged;
            base.SetItem(index, item);
        }

        #endregion

        #region == Event Handlers ==

        [NotNull]
        private void HandleAnyCategoryVolumeChanged(object sender, EventArgs e)
        {
            // The sender category is dropped; listeners learn only that some volume changed and
            // must read the values they need.
            if (this.anyCategoryVolumeChanged != null)
            {
                this.anyCategoryVolumeChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
