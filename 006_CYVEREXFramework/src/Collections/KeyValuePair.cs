/*
 * Holds a key and a value in a reference-type pair whose Key and Value setters both allow
 * reassignment, so every holder of the same instance sees a change. KeyedItemsCollection builds a
 * fresh one for each stored value it hands out.
 */
namespace CYVEREX.Framework.Collections
{
    public class KeyValuePair<TKey, TValue>
    {
        #region Fields

        private readonly bool isReadOnly;
        private TKey key;
        private TValue value;
        #endregion

        #region Constructors

        public KeyValuePair(TKey key, TValue value, bool isReadOnly)
        {
            this.key = key;
            this.value = value;
            this.isReadOnly = isReadOnly;
        }
        #endregion

        #region Properties

        public TKey Key
        {
            get { return key; }
            set { key = value; }
        }

        public TValue Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
        #endregion
    }
}
