#region >> Using directives.

using System;

#endregion

namespace CYVEREX.Framework.Collections
{
	/// <summary>
	/// Typed form of the change contract, so handlers get items as TItem without casting.
	/// </summary>
	public interface INotifyCollectionChanged<TItem>
	{
		/// <summary>
		/// Occurs when the collection changes.
		/// </summary>
		event EventHandler<NotifyCollectionChangedEventArgs<TItem>> CollectionChanged;
	}
}
