/*
 * Converts a non-generic sequence into an ObservableCollection<TElement>, keeping only elements of
 * that type.
 */
using System.Collections;
using System.Linq;
using CSLib.Net.Annotations;


namespace CYVEREX.Framework.Collections
{
    /// <summary>
    /// <see cref="ObservableCollection{T}"/> 的延伸方法。
    /// </summary>
    public static class ObservableCollectionExtension
    {
        /// <summary>
        /// 轉成可列舉資料。
        /// </summary>
        /// <param name="source">資料來源。</param>
        /// <returns>可列舉資料。</returns>
        [NotNull]
        public static ObservableCollection<TElement> ToObservableCollection<TElement>(
            [NotNull] this IEnumerable source)
        {
            // OfType skips elements that are not TElement, including nulls, so the result can be
            // shorter than the source.
            return new ObservableCollection<TElement>(source.OfType<TElement>());
        }
    }
}
