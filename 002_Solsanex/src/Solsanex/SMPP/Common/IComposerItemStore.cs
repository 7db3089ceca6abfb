namespace Solsanex.SMPP.Common
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Allows caching of the <see cref="ComposerItem"/>.
    /// </summary>
    public interface IComposerItemStore
    {
        /// <summary>
        /// Tries to get the <see cref="ComposerItem"/> from store by it's key.
        /// </summary>
        /// <param name="key">A string representing the key of the <see cref="ComposerItem"/>.</param>
        /// <param name="item">
        /// When this method returns, contains the <see cref="ComposerItem"/> associated with the specified key,
        /// if the key is found; otherwise, <see langword="null" />.</param>
        bool TryGet(string key, out ComposerItem item);

        /// <summary>
        /// Adds a <see cref="ComposerItem"/> to the store if the key does not already exist, or updates the <see cref="ComposerItem"/> if the key does exist.
        /// </summary>
        /// <param name="key">The key of the <see cref="ComposerItem"/> to be added or whose value should be updated</param>
        /// <param name="addFactory">The delegate that creates the <see cref="ComposerItem"/> to be added for an absent key.</param>
        /// <param name="update">The delegate that is used to update a current <see cref="ComposerItem"/>, if the key already exists.</param>
        /// <returns>
        /// The new <see cref="ComposerItem"/> if the key was absent and the new value was added or
        /// the updated value if the key was present and <paramref name="update"/> was successfully executed.
        /// </returns>
        ComposerItem AddOrUpdate(string key, Func<ComposerItem> addFactory, Action<ComposerItem> update);

        /// <summary>
        /// Tries to remove the <see cref="ComposerItem"/> from the store.
        /// </summary>
        /// <param name="key">The key of the <see cref="ComposerItem"/> to be removed.</param>
        bool TryRemove(string key);

        /// <summary>
        /// Faster method to obtain all items without locking.
        /// </summary>
        /// <remarks>
        /// The resulting array is already a copy and is not ref to internal store.
        /// The items in the array are not locked.
        /// </remarks>
        [Obsolete("Will be removed in version 3.0.")]
        ICollection<ComposerItem> GetAll();

        /// <summary>
        /// Removes all elements from the store.
        /// </summary>
        [Obsolete("Will be removed in version 3.0.")]
        void Clear();
    }
}
